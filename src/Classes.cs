/*
 * Defines the Entity Framework entities Attachment, Log and Tag. Their scalar setters report each
 * change to the object context through ReportPropertyChanging and ReportPropertyChanged. Their
 * navigation properties read and write the relationships the assembly attributes declare: one Log
 * to many Attachments, Log to Tag many-to-many, and each Tag to an optional parent Tag and its
 * child Tags. The classes also hold unmapped state for the UI. Attachment derives a file name and
 * a physical path from path and re-raises their notifications when path changes, and Tag keeps a
 * tri-state check flag that it pushes down to children and recomputes up through parents.
 */
using System;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;
using System.Xml.Serialization;
using System.ComponentModel;
using System.Data.Objects;

[assembly: System.Data.Objects.DataClasses.EdmSchemaAttribute()]
[assembly: EdmRelationshipAttribute("PelvoRo.DataLogical", "FK_Log_Attachment", "Log", System.Data.Metadata.Edm.RelationshipMultiplicity.One, typeof(PelvoRo.Log), "Attachment", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(PelvoRo.Attachment), true)]
[assembly: EdmRelationshipAttribute("PelvoRo.DataLogical", "Log_Tag", "Log", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(PelvoRo.Log), "Tag", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(PelvoRo.Tag))]
[assembly: EdmRelationshipAttribute("PelvoRo.DataLogical", "Self_Tag", "Tag", System.Data.Metadata.Edm.RelationshipMultiplicity.ZeroOrOne, typeof(PelvoRo.Tag), "Tag1", System.Data.Metadata.Edm.RelationshipMultiplicity.Many, typeof(PelvoRo.Tag), true)]

namespace PelvoRo
{
    #region Entities

    #region Attachment
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [DataContractAttribute(IsReference = true)]
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="PelvoRo.DataLogical", Name="Attachment")]
    public class Attachment : EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new Attachment object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="type">Initial value of the type property.</param>
        /// <param name="logId">Initial value of the logId property.</param>
        public static Attachment CreateAttachment(int id, byte type, int logId)
        {
            // Each required scalar is assigned through its property setter, so change reporting
            // and null checks apply; nullable columns such as path and remark are left null.
            Attachment attachment = new Attachment();
            attachment.Id = id;
            attachment.type = type;
            attachment.logId = logId;
            return attachment;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                // Assigning the key its current value does nothing, so no change is reported for
                // it; any different value goes through the changing/changed pair.
                if (_Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
        private int _Id;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string path
        {
            get
            {
                return _path;
            }
            set
            {
                this.ReportPropertyChanging("path");
                // Passing true to SetValidValue accepts null, matching IsNullable=true on this
                // column; a change here also fans out to FileName and ResolvedPath through the
                // OnPropertyChanged override below.
                _path = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("path");
            }
        }
        private string _path;
    	#region FileName
        public string FileName
        {
            get
            {
    			// FileInfo.Name yields the text after the last directory separator, e.g. "a.txt"
    			// for "docs\a.txt"; an empty path would make the FileInfo constructor throw.
    			if (this.path == null)
    				return null;
    		    System.IO.FileInfo fi = new System.IO.FileInfo(this.path);
    		    return fi.Name;
            }
        }
    	#endregion

        #region ResolvedPath
        public string ResolvedPath
        {
            get
            {
                // Null maps to null; only a path that begins with the fixed logical prefix
                // followed by a backslash is rebased onto the configured AttachmentFolder, and
                // anything else is returned unchanged.
                if (path == null)
                    return null;
    			const string replace = "WXLog - 附件";
    			string replaceTo = Properties.Settings.Default.AttachmentFolder;
    			if (!string.IsNullOrEmpty(path) && path.StartsWith(replace + "\\"))
    			{
    				// Substring keeps the backslash after the prefix, so prefix + "\sub\a.txt"
    				// becomes AttachmentFolder + "\sub\a.txt"; this is the same mapping as
    				// Z_Tools.GetResolvedPath and the reverse of Z_Tools.GetReducedPath.
    				return replaceTo + path.Substring(replace.Length);
    			}
    			else
    			{
    				return path;
    			}
            }
        }
    	#endregion
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public byte type
        {
            get
            {
                return _type;
            }
            set
            {
                this.ReportPropertyChanging("type");
                // Unlike Id, this setter reports a change even when the new value equals the old
                // one.
                _type = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("type");
            }
        }
        private byte _type;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public string remark
        {
            get
            {
                return _remark;
            }
            set
            {
                this.ReportPropertyChanging("remark");
                // Like path, remark accepts null; unlike path it has no dependent properties to
                // refresh.
                _remark = StructuralObject.SetValidValue(value, true);
                this.ReportPropertyChanged("remark");
            }
        }
        private string _remark;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public int logId
        {
            get
            {
                return _logId;
            }
            set
            {
                this.ReportPropertyChanging("logId");
                _logId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("logId");
            }
        }
        private int _logId;

        // 附件是否被修改
        // 交由外部维护，方便DataGrid对此的双向绑定
        public bool IsModified
        {
            // Not an EDM scalar, so the context neither persists nor tracks it, and setting it
            // raises no PropertyChanged event.
            get;
            set;
        }

        #endregion
        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PelvoRo.DataLogical", "FK_Log_Attachment", "Log")]
        public Log Log
        {
            get
            {
                // Reads through the FK_Log_Attachment reference; Value is null when no Log is
                // attached or loaded.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Log>("PelvoRo.DataLogical.FK_Log_Attachment", "Log").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Log>("PelvoRo.DataLogical.FK_Log_Attachment", "Log").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Log> LogReference
        {
            get
            {
                // Unlike Log, this returns the EntityReference itself, which exposes IsLoaded and
                // Load for fetching the related Log on demand.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Log>("PelvoRo.DataLogical.FK_Log_Attachment", "Log");
            }
            set
            {
                // A null assignment is ignored, leaving the existing reference in place; only
                // non-null references are handed to InitializeRelatedReference.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Log>("PelvoRo.DataLogical.FK_Log_Attachment", "Log", value);
                }
            }
        }

        /// <summary>
        /// ReportPropertyChanged routes through this method, so a change to path also raises
        /// PropertyChanged for FileName and ResolvedPath, letting bindings to those read-only
        /// values refresh.
        /// </summary>
        protected override void OnPropertyChanged(string property)
        {
            base.OnPropertyChanged(property);
            if (property == "path")
            {
                
                // These nested calls re-enter this override with other names, so they fall past
                // the path check and cannot loop.
                this.OnPropertyChanged("FileName");
                this.OnPropertyChanged("ResolvedPath");
            }
        }
        #endregion

    }
    #endregion
    
    #region Log
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [DataContractAttribute(IsReference = true)]
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="PelvoRo.DataLogical", Name="Log")]
    public class Log : EntityObject
    {
        #region Factory Method
        /// <summary>
        /// Create a new Log object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="title">Initial value of the title property.</param>
        /// <param name="date">Initial value of the date property.</param>
        /// <param name="literaryForm">Initial value of the literaryForm property.</param>
        /// <param name="content">Initial value of the content property.</param>
        public static Log CreateLog(int id, string title, global::System.DateTime date, byte literaryForm, string content)
        {
            // title and content go through SetValidValue with isNullable false, so passing null
            // for either throws before the Log is returned.
            Log log = new Log();
            log.Id = id;
            log.title = title;
            log.date = date;
            log.literaryForm = literaryForm;
            log.content = content;
            return log;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
        private int _Id;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string title
        {
            get
            {
                return _title;
            }
            set
            {
                this.ReportPropertyChanging("title");
                // Null is rejected because the column is non-nullable; the exception comes from
                // SetValidValue after ReportPropertyChanging has already run.
                _title = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("title");
            }
        }
        private string _title;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public global::System.DateTime date
        {
            get
            {
                return _date;
            }
            set
            {
                this.ReportPropertyChanging("date");
                // date is a non-nullable DateTime, so it always holds a value, DateTime.MinValue
                // until assigned.
                _date = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("date");
            }
        }
        private global::System.DateTime _date;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public byte literaryForm
        {
            get
            {
                return _literaryForm;
            }
            set
            {
                this.ReportPropertyChanging("literaryForm");
                _literaryForm = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("literaryForm");
            }
        }
        private byte _literaryForm;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string content
        {
            get
            {
                return _content;
            }
            set
            {
                this.ReportPropertyChanging("content");
                _content = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("content");
            }
        }
        private string _content;

        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> createTime
        {
            get
            {
                return _createTime;
            }
            set
            {
                // Nothing in these classes fills createTime or modifyTime; they stay null until a
                // caller assigns them.
                this.ReportPropertyChanging("createTime");
                _createTime = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("createTime");
            }
        }
        private global::System.Nullable<global::System.DateTime> _createTime;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<global::System.DateTime> modifyTime
        {
            get
            {
                return _modifyTime;
            }
            set
            {
                this.ReportPropertyChanging("modifyTime");
                _modifyTime = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("modifyTime");
            }
        }
        private global::System.Nullable<global::System.DateTime> _modifyTime;

        #endregion
        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PelvoRo.DataLogical", "FK_Log_Attachment", "Attachment")]
        public EntityCollection<Attachment> Attachments
        {
            get
            {
                // Returns the live EntityCollection for FK_Log_Attachment; adding to or removing
                // from it changes the relationship itself rather than a copy.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Attachment>("PelvoRo.DataLogical.FK_Log_Attachment", "Attachment");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Attachment>("PelvoRo.DataLogical.FK_Log_Attachment", "Attachment", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PelvoRo.DataLogical", "Log_Tag", "Tag")]
        public EntityCollection<Tag> Tags
        {
            get
            {
                // Log_Tag is many-to-many, so the same Tag may appear in the Tags of several Logs,
                // and each of those Tags lists this Log in Logs.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Tag>("PelvoRo.DataLogical.Log_Tag", "Tag");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Tag>("PelvoRo.DataLogical.Log_Tag", "Tag", value);
                }
            }
        }


        #endregion
        #region 自定义属性
        // 日志是否可以播放
    	public bool CanPlay
    	{
    		// Unmapped and without change notification; it starts false for every new Log.
    		get;set;
    	}
        #endregion
    }
    #endregion
    
    #region Tag
    /// <summary>
    /// No Metadata Documentation available.
    /// </summary>
    [DataContractAttribute(IsReference = true)]
    [Serializable()]
    [EdmEntityTypeAttribute(NamespaceName="PelvoRo.DataLogical", Name="Tag")]
    public class Tag : EntityObject
    {
        public int m_count;
        /// <summary>
        /// Starts as false rather than null, so a new Tag is unchecked rather than indeterminate;
        /// the value lives only in memory and is not an EDM property.
        /// </summary>
        private bool? _isChecked = false;
        #region Copy
        /// <summary>
        /// Only name and attribute are taken from source; Id, parentId and the Parent, Children and
        /// Logs relationships of this Tag stay as they were.
        /// </summary>
        public void Copy(Tag source)
        {
            this.name = source.name;
            this.attribute = source.attribute;
        }
        #endregion

        #region >TreeView

        /// <summary>
        /// A plain auto-property with no change notification and no mapping; nothing in this class
        /// maintains it.
        /// </summary>
        public int Count
        {
            get;
            set;
        }

        /// <summary>
        /// Setting from outside runs SetIsChecked with both cascades enabled, so a user check flows
        /// to descendants and the parent chain is re-evaluated.
        /// </summary>
        public bool? IsChecked
        {
            get { return _isChecked; }
            set { SetIsChecked(value, true, true); }
        }

        void SetIsChecked(bool? value, bool updateChildren, bool updateParent)
        {
            // Returning when nothing changes keeps the cascades from bouncing back: a parent
            // recomputed to its existing value stops the upward walk there.
            if (value == _isChecked)
                return;

            _isChecked = value;

            // Only true or false is pushed down; a null value leaves the children as they are.
            // Children get updateParent false so each one does not re-verify this Tag while the
            // loop is still running.
            if (updateChildren && _isChecked.HasValue)
                foreach (Tag child in this.Children)
                    child.SetIsChecked(_isChecked, true, false);

            // Only the direct parent is re-evaluated, and VerifyCheckedState continues upward
            // itself, so the whole ancestor chain is refreshed after one change.
            if (updateParent && this.Parent != null)
                this.Parent.VerifyCheckedState();

            // OnPropertyChanged raises PropertyChanged directly, without ReportPropertyChanging,
            // so this UI-only state never marks the entity as modified.
            this.OnPropertyChanged("IsChecked");
        }

        void VerifyCheckedState()
        {
            // The parent becomes the common value of all children, or null as soon as two differ;
            // with no children the state stays null. For children true, true, false the loop sets
            // true, keeps it on the second, and switches to null at the third.
            bool? state = null;
            int i = 0;
            foreach (Tag child in this.Children)
            {
                bool? current = child.IsChecked;
                if (i == 0)
                {
                    state = current;
                }
                else if (state != current)
                {
                    state = null;
                    break;
                }
                ++i;
            }
            // updateChildren is false so the mixed states of the children are not overwritten by
            // the computed value, while updateParent true carries the check on to the next
            // ancestor.
            this.SetIsChecked(state, false, true);
        }
        #endregion

        #region Factory Method
        /// <summary>
        /// Create a new Tag object.
        /// </summary>
        /// <param name="id">Initial value of the Id property.</param>
        /// <param name="name">Initial value of the name property.</param>
        public static Tag CreateTag(int id, string name)
        {
            // name must not be null (SetValidValue with false); parentId and attribute stay null,
            // so the new Tag has no parent id and no attribute value.
            Tag tag = new Tag();
            tag.Id = id;
            tag.name = name;
            return tag;
        }
        #endregion
        #region Primitive Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=true, IsNullable=false)]
        [DataMemberAttribute()]
        public int Id
        {
            get
            {
                return _Id;
            }
            set
            {
                if (_Id != value)
                {
                    this.ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    this.ReportPropertyChanged("Id");
                }
            }
        }
        private int _Id;
        
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=false)]
        [DataMemberAttribute()]
        public string name
        {
            get
            {
                return _name;
            }
            set
            {
                this.ReportPropertyChanging("name");
                _name = StructuralObject.SetValidValue(value, false);
                this.ReportPropertyChanged("name");
            }
        }
        private string _name;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<int> parentId
        {
            get
            {
                return _parentId;
            }
            set
            {
                this.ReportPropertyChanging("parentId");
                _parentId = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("parentId");
            }
        }
        private global::System.Nullable<int> _parentId;
    
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [EdmScalarPropertyAttribute(EntityKeyProperty=false, IsNullable=true)]
        [DataMemberAttribute()]
        public global::System.Nullable<byte> attribute
        {
            get
            {
                return _attribute;
            }
            set
            {
                this.ReportPropertyChanging("attribute");
                // TagAttributeConverter and TagIconConverter take a nullable byte like this one;
                // null falls to their fallback text and icon.
                _attribute = StructuralObject.SetValidValue(value);
                this.ReportPropertyChanged("attribute");
            }
        }
        private global::System.Nullable<byte> _attribute;

        #endregion
        #region Navigation Properties
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PelvoRo.DataLogical", "Self_Tag", "Tag1")]
        public EntityCollection<Tag> Children
        {
            get
            {
                // Children is the Tag1 (many) end of Self_Tag; SetIsChecked and VerifyCheckedState
                // enumerate it, so only children present in this collection take part in the check
                // cascade.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Tag>("PelvoRo.DataLogical.Self_Tag", "Tag1");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Tag>("PelvoRo.DataLogical.Self_Tag", "Tag1", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PelvoRo.DataLogical", "Self_Tag", "Tag")]
        public Tag Parent
        {
            get
            {
                // Parent is null for a root Tag or when the reference is not loaded; SetIsChecked
                // and IsMyRoot both stop climbing at null.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tag>("PelvoRo.DataLogical.Self_Tag", "Tag").Value;
            }
            set
            {
                ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tag>("PelvoRo.DataLogical.Self_Tag", "Tag").Value = value;
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [BrowsableAttribute(false)]
        [DataMemberAttribute()]
        public EntityReference<Tag> ParentReference
        {
            get
            {
                // Returns the reference object rather than its Value, so callers can check
                // IsLoaded or call Load before walking Parent.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedReference<Tag>("PelvoRo.DataLogical.Self_Tag", "Tag");
            }
            set
            {
                // As with LogReference, null is ignored.
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedReference<Tag>("PelvoRo.DataLogical.Self_Tag", "Tag", value);
                }
            }
        }
        /// <summary>
        /// No Metadata Documentation available.
        /// </summary>
        [XmlIgnoreAttribute()]
        [SoapIgnoreAttribute()]
        [DataMemberAttribute()]
        [EdmRelationshipNavigationPropertyAttribute("PelvoRo.DataLogical", "Log_Tag", "Log")]
        public EntityCollection<Log> Logs
        {
            get
            {
                // The inverse side of Log.Tags over the same Log_Tag association.
                return ((IEntityWithRelationships)this).RelationshipManager.GetRelatedCollection<Log>("PelvoRo.DataLogical.Log_Tag", "Log");
            }
            set
            {
                if ((value != null))
                {
                    ((IEntityWithRelationships)this).RelationshipManager.InitializeRelatedCollection<Log>("PelvoRo.DataLogical.Log_Tag", "Log", value);
                }
            }
        }
        #endregion
    
    }
    #endregion

    #endregion
}
