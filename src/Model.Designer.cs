using System;
using System.Data.EntityClient;
using System.Data.Objects;
using System.Data.Objects.DataClasses;
using System.Runtime.Serialization;

namespace PelvoRo
{
    public class Entities : ObjectContext
    {
        private ObjectSet<Attachment> _Attachments;
        private ObjectSet<Log> _Logs;
        private ObjectSet<Tag> _Tags;
        private ObjectSet<ByteField> _ByteFields;

        public Entities()
            : base("name=Entities", "Entities")
        {
            ContextOptions.LazyLoadingEnabled = true;
        }

        public Entities(string connectionString)
            : base(connectionString, "Entities")
        {
            ContextOptions.LazyLoadingEnabled = true;
        }

        public Entities(EntityConnection connection)
            : base(connection, "Entities")
        {
            ContextOptions.LazyLoadingEnabled = true;
        }

        public ObjectSet<Attachment> Attachments
        {
            get
            {
                if (_Attachments == null)
                {
                    _Attachments = CreateObjectSet<Attachment>("Attachments");
                }
                return _Attachments;
            }
        }

        public ObjectSet<Log> Logs
        {
            get
            {
                if (_Logs == null)
                {
                    _Logs = CreateObjectSet<Log>("Logs");
                }
                return _Logs;
            }
        }

        public ObjectSet<Tag> Tags
        {
            get
            {
                if (_Tags == null)
                {
                    _Tags = CreateObjectSet<Tag>("Tags");
                }
                return _Tags;
            }
        }

        public ObjectSet<ByteField> ByteFields
        {
            get
            {
                if (_ByteFields == null)
                {
                    _ByteFields = CreateObjectSet<ByteField>("ByteFields");
                }
                return _ByteFields;
            }
        }

        public void AddToAttachments(Attachment attachment)
        {
            AddObject("Attachments", attachment);
        }

        public void AddToLogs(Log log)
        {
            AddObject("Logs", log);
        }

        public void AddToTags(Tag tag)
        {
            AddObject("Tags", tag);
        }

        public void AddToByteFields(ByteField byteField)
        {
            AddObject("ByteFields", byteField);
        }
    }

    [Serializable]
    [EdmEntityType(NamespaceName = "PelvoRo.DataLogical", Name = "ByteField")]
    [DataContract(IsReference = true)]
    public class ByteField : EntityObject
    {
        private int _Id;
        private byte _field;

        public static ByteField CreateByteField(int id, byte field)
        {
            ByteField byteField = new ByteField();
            byteField.Id = id;
            byteField.field = field;
            return byteField;
        }

        [EdmScalarProperty(EntityKeyProperty = true, IsNullable = false)]
        [DataMember]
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
                    ReportPropertyChanging("Id");
                    _Id = StructuralObject.SetValidValue(value);
                    ReportPropertyChanged("Id");
                }
            }
        }

        [DataMember]
        [EdmScalarProperty(EntityKeyProperty = false, IsNullable = false)]
        public byte field
        {
            get
            {
                return _field;
            }
            set
            {
                ReportPropertyChanging("field");
                _field = StructuralObject.SetValidValue(value);
                ReportPropertyChanged("field");
            }
        }
    }
}
