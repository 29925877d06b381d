/*
 * Builds, on first read, a cached list that pairs each AttachmentTypeEnum member's byte value with
 * its identifier text, so callers can list or look up attachment kinds without touching the enum
 * directly.
 */
using System;
using System.Collections.Generic;

namespace PelvoRo.DataLogical
{
    public static class AttachmentTypeProvider
    {
        private static IEnumerable<AttachmentType> _attachmentTypes;
        public static IEnumerable<AttachmentType> AttachmentTypes
        {
            get
            {
                // The list is created on the first read and the same instance is returned
                // afterwards; its order follows the enum values 1 to 6, so an ID equals its index
                // plus one.
                if (_attachmentTypes == null)
                {
                    _attachmentTypes = new List<AttachmentType>
                    {
                        new AttachmentType((byte)AttachmentTypeEnum.其它, AttachmentTypeEnum.其它.ToString()),
                        new AttachmentType((byte)AttachmentTypeEnum.文档, AttachmentTypeEnum.文档.ToString()),
                        new AttachmentType((byte)AttachmentTypeEnum.图片, AttachmentTypeEnum.图片.ToString()),
                        new AttachmentType((byte)AttachmentTypeEnum.照片, AttachmentTypeEnum.照片.ToString()),
                        new AttachmentType((byte)AttachmentTypeEnum.音频, AttachmentTypeEnum.音频.ToString()),
                        new AttachmentType((byte)AttachmentTypeEnum.视频, AttachmentTypeEnum.视频.ToString())
                    };
                }
                return _attachmentTypes;
            }
        }

        /// <summary>
        /// Name holds the enum member's ToString result, which is the member identifier itself, so
        /// it matches AttachmentTypeEnum.Parse input.
        /// </summary>
        public struct AttachmentType
        {
            public AttachmentType(byte ID, String Name)
                : this()
            {
                this.ID = ID;
                this.Name = Name;
            }

            public byte ID { get; set; }
            public String Name { get; set; }
        }
    }

    /// <summary>
    /// Stored in Attachment.type as its byte value.
    /// </summary>
    public enum AttachmentTypeEnum : byte
    {
        /// <summary>
        /// Numbering starts at 1, so a zero byte, such as default(AttachmentTypeEnum), matches no
        /// member and no entry in AttachmentTypes.
        /// </summary>
        其它 = 1,
        文档 = 2,
        图片 = 3,
        照片 = 4,
        音频 = 5,
        视频 = 6
    }
}
