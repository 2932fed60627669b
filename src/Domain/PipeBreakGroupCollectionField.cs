/*
 * Exposes, for a pipe break group ID, the set of pipe element IDs whose PipeBreak_PipeBreakGroupID
 * field equals that group, and assigns a collection of pipes to a group as one undoable edit.
 * GetValue runs a filtered select on the pipe element manager and returns a copy of the result.
 * SetValue applies one field-modified action per pipe and groups them in a composite action, which
 * it registers with the undo manager. Bulk reads and writes throw InvalidOperationException, and
 * the descriptive property setters discard their input.
 */
using System;
using System.Collections.Generic;

using Syrofen.Domain;
using Syrofen.Domain.ModelingObjects;
using Syrofen.Support.Library;
using Syrofen.Support.Support;
using Syrofen.Framework.Support;

namespace Syrofen.Water.PipeBreak.Domain
{
    /// <summary>
    /// Per-ID edit field; the id passed to GetValue and SetValue is a pipe break group element ID,
    /// not a pipe ID.
    /// </summary>
    public class PipeBreakGroupCollectionField : IEditField, IField
	{
        private IDomainDataSet m_domainDataSet;
        private IUndoableActionManager m_undoManager;

        public PipeBreakGroupCollectionField(IDomainDataSet domainDataSet, IUndoableActionManager undoManager)
        {
            m_domainDataSet = domainDataSet;
            m_undoManager = undoManager;
        }

        #region IEditField Members
        public object GetValue(int id)
        {
            // Returns an HmIDCollection of pipe IDs, or an empty collection when the query fails.
            return GetPipesForGroup(id);
        }

        public System.Collections.IDictionary GetValues(Syrofen.Support.Support.HmIDCollection ids)
        {
            // Only single-group reads through GetValue are supported; the bulk forms always throw.
            throw new InvalidOperationException("GetValues is not supported in this use case.");
        }

        public System.Collections.IDictionary GetValues()
        {
            throw new InvalidOperationException("GetValues is not supported in this use case.");
        }

        public void SetValue(int id, object value)
        {
            // The value must be an HmIDCollection of pipe IDs; any other type makes this cast
            // throw InvalidCastException.
            SetGroupIDForPipes(id, (HmIDCollection)value);
        }

        public void SetValues(Syrofen.Support.Support.SetValuesOperation operation, object value)
        {
            throw new InvalidOperationException("SetValues is not supported in this use case."); 
        }

        public int Id
        {
            get
            {
                // The same fixed ID is returned for every instance.
                return Int32.MaxValue;
            }
        }

        public string Name
        {
            get
            {
                return "PipeGroupCollection";
            }
        }

        public string Label
        {
            get
            {
                // Label is the localized text looked up with Name as the key, so the setter has
                // nothing to store.
                return TextManager.Current[Name];
            }
            set
            {
            }
        }

        public string Notes
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        public string Category
        {
            get
            {
                return string.Empty;
            }
            set
            {
            }
        }

        public FieldDataType FieldDataType
        {
            get
            {
                return FieldDataType.GenericFieldDataTypeCollection;
            }
        }

        public object DefaultValue
        {
            get
            {
                // Each read returns a new empty collection, so callers never share one default
                // instance.
                return new HmIDCollection();
            }
        }
        #endregion

        private object GetPipesForGroup(int id)
        {
            // The query reads pipe elements only; the filter built below keeps those whose group
            // field equals id.
            IDomainElementManager manager = DomainDataSet.DomainElementManager((int)ModelingElementType.IdahoPipe);
            IField field = manager.DomainElementField("PipeBreak_PipeBreakGroupID", "PipeBreak");
            FilterContextCollection filterContexts = new FilterContextCollection();
            filterContexts.Add(field, ComparisonOperator.Equal, id);
            HmIDCollection elements = null;
            HmIDCollection pipes = null;
            try
            {
                // Results are copied into a new collection so that the query result can be
                // disposed in finally while the returned IDs survive; a query returning {4, 9}
                // yields pipes {4, 9}.
                elements = (HmIDCollection)manager.SelectElementIDs(new SortContextCollection(), filterContexts);
                pipes = new HmIDCollection(elements.Count);
                for (int i = 0; i < elements.Count; i++)
                {
                    pipes.Add(elements[i]);
                }
            }
            catch
            {
                // Any failure, including the cast above, falls back to an empty collection instead
                // of propagating.
                pipes = new HmIDCollection();
            }
            finally
            {
                // Runs on success and on failure alike, so the query result is always released.
                DisposeLibrary.SafeDispose(ref elements);
            }
            return pipes;
        }

        private void SetGroupIDForPipes(int pipeBreakGroupID, HmIDCollection ids)
        {
            // The group's label is read only to build the undo description on the next lines.
            IField labelField = DomainDataSet.FieldManager.ModelingElementField("Label", ModelingElementType.DomainElement, (int)ModelingElementType.PipeBreakGroup);
            ReferenceField groupField = new ReferenceField(DomainDataSet.FieldManager.DomainElementField("PipeBreak_PipeBreakGroupID", "PipeBreak", "IdahoPipe") as IEditField);
            // The undo description is localized text filled with the group ID and the group's
            // label.
            CompositeUndoableAction compositeUndoableAction = UndoManager.NewCompositeUndoableAction(TextManager.Current["PipeGroupCollectionEdit", pipeBreakGroupID.ToString(), (string)labelField.GetValue(pipeBreakGroupID)]);
            for (int i = 0; i < ids.Count; i++)
            {
                // Each pipe's group field is set to pipeBreakGroupID; pipes already in another
                // group are moved.
                UndoableDomainFieldModifiedAction undoableAction = new UndoableDomainFieldModifiedAction((int)ModelingElementType.IdahoPipe, ids[i], groupField as IEditField, pipeBreakGroupID, DomainDataSet);
                // The action is performed immediately and then added, so the composite holds only
                // actions that have already been applied.
                undoableAction.DoAction(compositeUndoableAction);
                compositeUndoableAction.AddAction(undoableAction);
            }
            // The composite is registered after all pipes are updated, so one undo reverts the
            // whole assignment; an empty ids collection still registers an empty composite.
            UndoManager.AddAction(compositeUndoableAction);
        }


        private IDomainDataSet DomainDataSet
        {
            get
            {
                return m_domainDataSet;
            }
        }
        private IUndoableActionManager UndoManager
        {
            get
            {
                return m_undoManager;
            }
        }
    }
}
