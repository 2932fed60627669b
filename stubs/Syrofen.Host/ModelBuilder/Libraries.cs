// Stand-in host: small libraries the model builder uses: field name comparison, whole numbers, backup files,
// file access, and the exception of a sync that can't start.
using System;
using System.IO;
using System.Linq;

namespace Syrofen.Support.Support
{
    public static class SupportLibrary
    {
        /// <summary>
        /// Whether column names are compared without case; the synchronizers set it from their
        /// source type.
        /// </summary>
        public static bool TreatFieldsAsCaseInsensitive { get; set; }

        public static bool FieldNamesEqual(string aFirst, string aSecond)
        {
            return string.Equals(aFirst, aSecond, TreatFieldsAsCaseInsensitive ? StringComparison.OrdinalIgnoreCase : StringComparison.Ordinal);
        }
    }
}

namespace Syrofen.Support.Library
{
    public static class StringLibrary
    {
        /// <summary>
        /// Whether the text is digits only (no sign, no blank).
        /// </summary>
        public static bool IsWholeNumber(string aText)
        {
            return !string.IsNullOrEmpty(aText) && aText.Length < 10 && aText.All(char.IsDigit);
        }
    }

    public static class FileLibrary
    {
        /// <summary>
        /// Copies a file that has content to the same name with ".bak" added, over an older
        /// backup; with aShowErrors a failed copy throws, else it is only traced.
        /// </summary>
        public static void CreateBackupFile(string aFileName, bool aShowErrors)
        {
            try
            {
                if (File.Exists(aFileName) && new FileInfo(aFileName).Length > 0)
                {
                    File.Copy(aFileName, aFileName + ".bak", true);
                }
            }
            catch (IOException ex)
            {
                if (aShowErrors)
                {
                    throw;
                }
                TraceLibrary.WriteLine(HmTraceLevel.Warning, typeof(FileLibrary), "CreateBackupFile", ex);
            }
        }
    }
}

namespace Syrofen.Framework.Security
{
    public static class FileAccessLibrary
    {
        /// <summary>
        /// Whether the file or folder exists and can be opened for reading.
        /// </summary>
        public static bool CanRead(string aPath)
        {
            if (Directory.Exists(aPath))
            {
                return true;
            }
            try
            {
                using (File.OpenRead(aPath))
                {
                    return true;
                }
            }
            catch (Exception ex) when (ex is IOException || ex is UnauthorizedAccessException || ex is ArgumentException)
            {
                return false;
            }
        }
    }
}

namespace Syrofen.Framework.Support.Exceptions
{
    /// <summary>
    /// A sync can't start: what it needs is not in the model.
    /// </summary>
    public class HmModelBuilderException : ApplicationException
    {
        public HmModelBuilderException(string aMessage) : base(aMessage)
        {
        }
    }
}
