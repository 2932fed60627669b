/*
 * Holds the five pipe-break import options and stores them. Write emits one PipeBreakImport XML
 * element that carries each option as an attribute. Read moves to the next content node and reads
 * the attributes back, falling back to a default for each one that is missing. The constructor and
 * the property setters fill the same fields, so an element can be built with values to write, or
 * built and then overwritten by Read. Both methods cast the stream to its XML form, so any other
 * kind of storage stream throws an invalid cast.
 */
using System;

using Syrofen.Support.Storage;

namespace Syrofen.Water.PipeBreak.Support.Import
{
    public class PipeBreakImportSettingsElement : StorageElementBase
    {
        /// <summary>
        /// The table format is taken and kept as a plain int, the form in which it is stored.
        /// </summary>
        public PipeBreakImportSettingsElement( int tableFormat, 
                                               bool useNotifications, 
                                               bool useCustomBreakCount, 
                                               int breakCount,
                                               bool useAllBreaks )
        {
            m_intTableFormat = tableFormat;
            m_boolUseNotifications = useNotifications;
            m_boolCustomBreakCount = useCustomBreakCount;
            m_intBreakCount = breakCount;
            m_boolAllBreaks = useAllBreaks;
        }

        public override void Write( IStorageWriteStream astream )
        {
            IStorageXmlWriteStream xmlStream = (IStorageXmlWriteStream)astream;
            xmlStream.WriteStartElement( PipeBreakImportXmlTag );

            // Each attribute is keyed by its tag constant, and Read fetches it by the same tag.
            // Renaming a constant changes both sides, so files written before the rename would
            // read that option back as its default.
            xmlStream.WriteAttribute( TableFormatXmlTag, TableFormat );
            xmlStream.WriteAttribute( UseNotificationsXmlTag, UseNotifications );
            xmlStream.WriteAttribute( UseCustomBreakCountXmlTag, UseCustomBreakCount );
            xmlStream.WriteAttribute( BreakCountXmlTag, BreakCount );
            xmlStream.WriteAttribute( UseAllBreaksXmlTag, UseAllBreaks );
            xmlStream.WriteEndElement( );
        }

        /// <summary>
        /// Reads from whatever node NextContentNode reaches. Missing attributes give format 0,
        /// notifications on, custom count on, a limit of 10 and all breaks off.
        /// </summary>
        public override void Read( IStorageReadStream astream, int aiVersion )
        {
            IStorageXmlReadStream xmlStream = (IStorageXmlReadStream)astream;

            xmlStream.NextContentNode( );

            TableFormat = xmlStream.ReadIntAttribute( TableFormatXmlTag, 0 );
            UseNotifications = xmlStream.ReadBooleanAttribute( UseNotificationsXmlTag, true );
            UseCustomBreakCount = xmlStream.ReadBooleanAttribute( UseCustomBreakCountXmlTag, true );
            BreakCount = xmlStream.ReadIntAttribute( BreakCountXmlTag, 10 );

            UseAllBreaks = xmlStream.ReadBooleanAttribute( UseAllBreaksXmlTag, false );
        }
        #region Properties
        public int TableFormat
        {
            get
            {
                return m_intTableFormat;
            }
            set
            {
                m_intTableFormat = value;
            }
        }

        public bool UseNotifications
        {
            get
            {
                return m_boolUseNotifications;
            }
            set
            {
                m_boolUseNotifications = value;
            }
        }

        public bool UseCustomBreakCount
        {
            get
            {
                return m_boolCustomBreakCount;
            }
            set
            {
                m_boolCustomBreakCount = value;
            }
        }

        /// <summary>
        /// Limit on missing-pipe warnings when the custom count is on; it reads back as 10 when the
        /// attribute is absent.
        /// </summary>
        public int BreakCount
        {
            get
            {
                return m_intBreakCount;
            }
            set
            {
                m_intBreakCount = value;
            }
        }

        public bool UseAllBreaks
        {
            get
            {
                return m_boolAllBreaks;
            }
            set
            {
                m_boolAllBreaks = value;
            }
        }

        public override int Version
        {
            get 
            {
                return 1;
            }
        }

        /// <summary>
        /// Always returns the fixed tag name, and the setter discards any value. This name differs
        /// from the PipeBreakImport tag that Write puts into the stream.
        /// </summary>
        public override string Name
        {
            get 
            {
                return PipeBreakImportSettingsElementXmlTag;
            }
            set
            {
            }
        }

        public override int Id
        {
            get 
            {
                return 888;
            }
        }

        #endregion

        #region Constants
        /// <summary>
        /// These tag strings are part of the stored format; the element tag that Write uses and the
        /// Name tag are different strings.
        /// </summary>
        private const string PipeBreakImportXmlTag = "PipeBreakImport";
        private const string PipeBreakImportSettingsElementXmlTag = "PipeBreakImportSettingsElement";
        private const string TableFormatXmlTag = "TableFormat";
        private const string UseNotificationsXmlTag = "UseNotifications";
        private const string UseCustomBreakCountXmlTag = "UseCustomBreakCount";
        private const string BreakCountXmlTag = "BreakCount";
        private const string UseAllBreaksXmlTag = "UseAllBreaks";
        #endregion

        #region Member Variables
        /// <summary>
        /// Backing fields for the properties, filled by the constructor and replaced by Read.
        /// </summary>
        private int m_intTableFormat;
        private bool m_boolUseNotifications;
        private bool m_boolCustomBreakCount;
        private int m_intBreakCount;
        private bool m_boolAllBreaks;
        #endregion
        
        
    }
}
