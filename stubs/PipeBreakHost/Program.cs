// Stand-in host program: the start. It opens a model file and the module's forms, and does the
// host's part of their commands; nothing more.
using System;
using System.Windows.Forms;

namespace PipeBreakHost
{
    public static class Program
    {
        /// <summary>
        /// Arguments: an optional model file to open, and --arcgis to run with the ArcGIS link.
        /// </summary>
        [STAThread]
        public static void Main(string[] aArgs)
        {
            Application.EnableVisualStyles();
            Application.ThreadException += (s, e) => MessageBox.Show(e.Exception.ToString(), "Pipe Break Host", MessageBoxButtons.OK, MessageBoxIcon.Error);
            string fileName = null;
            bool arcGis = false;
            foreach (string arg in aArgs)
            {
                if (arg == "--arcgis")
                {
                    arcGis = true;
                }
                else
                {
                    fileName = arg;
                }
            }
            Application.Run(new MainForm(fileName, arcGis));
        }
    }
}
