/*
 * Declares the two table layouts that pipe-break data can come in, and a data synchronizer
 * contract that syncs a project from such a table. The layout, notification use and a custom or
 * full break count are options, alongside status, prompt, message and ArcGIS helpers.
 */
using Syrofen.Support.User;
using Syrofen.Support.Support;
using Syrofen.Framework.Support;
using Syrofen.Framework.Application;
using Syrofen.Framework.Windows.Forms.Support;
using Syrofen.Framework.Windows.Forms.Forms;
using Syrofen.Framework.Adapting;
using SyrofenFrameworkSupport = Syrofen.Framework.Support;

using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.ModelBuilder;
using Syrofen.ModelBuilder.Support;

using Syrofen.Water.PipeBreak.EditorModel.Alternatives;



namespace Syrofen.Water.PipeBreak.Support.Import
{
    public enum TableFormatType { PipeBreakTable, PipeBreakHistory }



    public interface IPbDataSynchronizer : IDataSynchronizer
    {
        bool SynchronizeModel(IDomainProject aproject, StatusManager astatusmgr, IYesNoToAllPrompt yesNoToAllForm, IMessageQuestionHandler messageHandler, ISyrofenArcGisHelper arcGisHelper, TableFormatType tableFormat, bool useNotifications , bool useCustomBreakCount , int breakCount,  bool useAllBreaks);
    }
}
