// Stand-in host: the data set's interfaces that the module calls.
using System.Collections;
using Syrofen.Support.Support;
using Syrofen.Support.Units;

namespace Syrofen.Domain
{
    public delegate int ElementIdDelegate();

    /// <summary>
    /// The domain element types that the host names.
    /// </summary>
    public enum DomainElementType
    {
        IdahoPipe = ModelingElementType.IdahoPipe,
        PipeBreakAlternative = IdahoPipe
    }

    public static class DomainDataSetLibrary
    {
        public static IDomainElementManager DomainElementManager(this IDomainDataSet aDomainDataSet, DomainElementType aDomainElementType)
        {
            return aDomainDataSet.DomainElementManager((int)aDomainElementType);
        }
    }

    /// <summary>
    /// A field every modeling element carries (ElementID, Label, Notes, GIS ids).
    /// </summary>
    public interface IModelingElementField : IField
    {
    }

    /// <summary>
    /// A field of a domain element kept per alternative of its alternative type.
    /// </summary>
    public interface IDomainElementField : IField
    {
        IDomainElementType AlternativeType { get; }
    }

    public interface IElementType
    {
        int Id { get; }
    }

    /// <summary>
    /// The alternative types that the host names.
    /// </summary>
    public static class AlternativeManagerType
    {
        public const string PipeBreak = "PipeBreak";
    }

    public enum ModelingElementType
    {
        ModelingElement = 0,
        DomainElement = 1,
        Element = 2,
        SupportElement = 3,
        Scenario = 10,
        Alternative = 11,
        SelectionSet = 12,
        Junction = 55,
        IdahoPipe = 69,
        PipeBreakGroup = 152,
        PipeBreakAnalysis = 153
    }

    public enum ComparisonOperator
    {
        EqualTo,
        Equal = EqualTo,
        Equals = EqualTo,
        NotEqualTo,
        LessThan,
        GreaterThan
    }

    public interface IEditField : IField
    {
        object DefaultValue { get; }
        void SetValue(int id, object value);
        void SetValues(SetValuesOperation operation, object value);
    }

    public interface IUnitizedField : IField
    {
        double GetDoubleValue(int id);
        UnitConversionManager.UnitIndex StorageUnitIndex { get; }
        UnitConversionManager.UnitIndex WorkingUnitIndex { get; set; }
    }

    public interface IResultNonTimeVariantField : IField
    {
        object GetValue(int id, int scenarioID);
    }

    public interface ISelectableManager
    {
        object SelectElementIDs(SortContextCollection sortContexts, FilterContextCollection filterContexts);
    }

    public interface ICollectionFieldListManager
    {
        int Count { get; }
        IField Field(string aName);
        int Add();
        void Delete(int aIndex);
        void Clear();
    }

    public interface IDomainField : IField
    {
        FieldType FieldType { get; }
    }

    public interface IAlternativeField : IField
    {
        int ActiveAlternativeID { get; set; }
    }

    public interface IModelingElementManager : ISelectableManager
    {
        IDomainDataSet DomainDataSet { get; }
        int Count { get; }
        HmIDCollection ElementIDs();
        IField ModelingElementField(string name);
    }

    public interface IDomainElementManager : IModelingElementManager
    {
        IField DomainElementField(string name, string alternativeTypeName);
        IField ResultField(string name, string resultRecordTypeName);
        FieldCollection SupportedFields();
    }

    public interface ISupportElementManager : IModelingElementManager
    {
        IField SupportElementField(string name);
        IModelingElement Element(int id);
    }

    public interface ISelectionSetManager : IModelingElementManager
    {
        IField SelectionSetField(string name);
    }

    public interface IAlternative
    {
        int Id { get; }
        string Label { get; }
        IField SystemRecordField(string name);
    }

    public interface IAlternativeManager : IModelingElementManager
    {
        IField SystemRecordField(string name);
        IAlternative Element(int id);
    }

    public interface IDomainDataSetSearch
    {
        string GetLabelForDomainElementID(int id);
    }

    public interface IScenario
    {
        int Id { get; }
        int AlternativeID(string alternativeTypeName);
        void AlternativeID(string alternativeTypeName, int alternativeID);
    }

    public interface IScenarioManager : IModelingElementManager
    {
        int ActiveScenarioID { get; set; }
        object Element(int id);
    }

    public interface IFieldManager
    {
        IField ModelingElementField(string name, ModelingElementType modelingElementType, int elementTypeID);
        IField DomainElementField(string name, string alternativeTypeName, string domainElementTypeName);
        IField AlternativeField(string name, string alternativeTypeName, string domainElementTypeName, int alternativeID);
        IField ResultField(string name, string numericalEngineName, string resultRecordTypeName);
        IField AlternativeField(string name, int alternativeTypeID, int domainElementTypeID, int alternativeID);
        IField SupportElementField(string name);
        IField SupportElementField(string name, string supportElementTypeName);
    }

    public interface IDomainDataSet
    {
        IFieldManager FieldManager { get; }
        IScenarioManager ScenarioManager { get; }
        IDomainElementManager DomainElementManager(int domainElementTypeID);
        bool Exists(int id);
        ModelingElementType ModelingElementType(int id);
        int DomainElementTypeID(int id);
        ISupportElementManager SupportElementManager(int supportElementTypeID);
        ISupportElementManager SupportElementManager(string supportElementTypeName);
        ISelectionSetManager SelectionSetManager { get; }
        IAlternativeManager AlternativeManager(string alternativeTypeName);
        DomainDataSetType DomainDataSetType();
        object NumericalEngine(string name);
        DomainDataSetManager DomainDataSetManager { get; }
    }
}
