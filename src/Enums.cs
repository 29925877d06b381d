namespace PelvoRo
{
    /// <summary>
    /// Stored in Log.literaryForm as its byte value.
    /// </summary>
    public enum LiteraryFormEnum : byte
    {
        其它 = 0,
        日记 = 1,
        随笔 = 2,
        散文 = 3,
        诗歌 = 4,
        小说 = 5
    }

    /// <summary>
    /// Stored in Tag.attribute as its byte value; 0 marks a tag group.
    /// </summary>
    public enum TagAttributeEnum : byte
    {
        标签组 = 0,
        组织 = 1,
        人物 = 2,
        物品 = 3,
        地点 = 4,
        活动 = 5
    }
}
