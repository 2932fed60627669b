// Stand-in host: the model builder's enumerations. The three pipe break synchronizers read some
// members under different names; those names are aliases of one value, so that good input takes
// each synchronizer's success path.
namespace Syrofen.ModelBuilder
{
    /// <summary>
    /// The source types of the model builder; the library names them for their display text.
    /// </summary>
    public enum HmEnumExternalDatabaseTypes
    {
        MicrosoftAccess2003,
        MicrosoftAccess2002_2003,
        MicrosoftAccess97,
        MicrosoftAccess2007,
        Autocad,
        dBase5,
        dBase5File,
        dBase3,
        ShapeFile,
        XLSX,
        Excel97,
        ExcelBiff5,
        ExcelBiff4,
        ExcelBiff3,
        HTMLExport,
        HTMLImport,
        OLEDB,
        Oracle,
        Geonetwork,
        PersonalGeodatabase,
        FileGeodatabase
    }

    /// <summary>
    /// The kind of elements a table holds. The geonetwork synchronizer keeps its keys under Parcel.
    /// The stand-in's readers make no UnsupportedShape tables.
    /// </summary>
    public enum HmEnumExternalTableLinkTypes
    {
        Pipe,
        PIPE = Pipe,
        Junction,
        Parcel,
        UnsupportedShape
    }

    /// <summary>
    /// Which way data goes: from the source into the model, or out of it.
    /// </summary>
    public enum SyncDirection
    {
        In,
        ExternalToGems = In,
        ExternalDatabaseToModel = In,
        Import = In,
        Out,
        GemsToExternal = Out,
        ModelToExternalDatabase = Out,
        Export = Out
    }

    /// <summary>
    /// What the link's fix-up of its table links came to.
    /// </summary>
    public enum FixupResult
    {
        Success,
        Failure,
        Fail = Failure,
        Cancelled,
        CanceledFixupAndExit = Cancelled,
        CanceledFixupAndImport
    }

    public enum ConnectionOperation
    {
        Import,
        Sync,
        Export
    }

    /// <summary>
    /// What was done to an element for a record; None, NoOp and Ignore are one: nothing.
    /// </summary>
    public enum SyncElementOperation
    {
        None,
        NoOp = None,
        Ignore = None,
        Add,
        Update,
        Restore
    }

    /// <summary>
    /// The outcome of one record. Success (UnknownResult, PipeAdded) is the outcome of a record
    /// that was applied; the other groups name one outcome under each synchronizer's names.
    /// </summary>
    public enum SyncResult
    {
        Success,
        UnknownResult = Success,
        PipeAdded = Success,
        KeyFieldBlank,
        PipeLabelUndefined = KeyFieldBlank,
        SkippedDueToBlankKey = KeyFieldBlank,
        WarningDuplicateKeyIgnored,
        PipeLabelRedundant = WarningDuplicateKeyIgnored,
        DuplicateKeyInTable = WarningDuplicateKeyIgnored,
        FoundMatchingOnePrevDeletedRecord,
        PipeLabelReplacedDuringSession = FoundMatchingOnePrevDeletedRecord,
        SkippedDueToDeletedElement = FoundMatchingOnePrevDeletedRecord,
        Skipped,
        UserSkippedAddPipe = Skipped,
        FoundMatchingZeroRecord,
        PipeStartOrEndNotFound = FoundMatchingZeroRecord,
        UnknownKnodes,
        GeometricallyDisjointPipes = UnknownKnodes,
        StartStopNodeNotFoundByConnectingPipe = UnknownKnodes,
        InvalidTopologyForPipeElement,
        UnknownError = InvalidTopologyForPipeElement,
        MatchingJunctionNotFoundTopologyNotChanged,
        MustMatchGIS_StartOrEndNodeNotFound = MatchingJunctionNotFoundTopologyNotChanged,
        PipeVerticesOutsideOfBoundingPolygonsNoStart = MatchingJunctionNotFoundTopologyNotChanged,
        JunctionsWereNotSynchronizedTopologyNotChanged,
        MustMatchGIS_GeometricallyDisjointPipes = JunctionsWereNotSynchronizedTopologyNotChanged,
        PipeVerticesOutsideBoundingPolygons,
        BadTopologyForPipeElement,
        ConnectivityFailed = BadTopologyForPipeElement,
        TopologyExtendsPastPolygonBoundary = BadTopologyForPipeElement,
        WarningAmbiguousElement,
        AssignedToMultipleModelingElements = WarningAmbiguousElement,
        OneToManyMismatch = WarningAmbiguousElement,
        WarningMultipleModelFeaturesFoundForSingleEntry,
        OneTable2ManyModelElementsProhibitsUpdate = WarningMultipleModelFeaturesFoundForSingleEntry,
        OneToManyAppliedToIndividualGISID = WarningMultipleModelFeaturesFoundForSingleEntry,
        AddedElementFromKnodeInPipeAttribute,
        AddElementsNormal
    }

    /// <summary>
    /// How a pipe's end nodes were found. Valid (TopologyPassedValidation): both found, or none
    /// asked for. Missing (Invalid): a named end node is not in the model. UnknownKnodes
    /// (NonOverlappingGeometry, FailedPriorExistenceCheck): an end node's name is blank.
    /// </summary>
    public enum PipeTopologyStatusType
    {
        Valid,
        TopologyPassedValidation = Valid,
        Missing,
        Invalid = Missing,
        UnknownKnodes,
        NonOverlappingGeometry = UnknownKnodes,
        FailedPriorExistenceCheck = UnknownKnodes
    }

    public enum ModelBuilderSyncAction
    {
        Continue,
        Abort
    }

    public enum HmEnumForgeOperation
    {
        Build,
        SyncIn,
        SyncOut
    }
}
