/*
 * Sets whether note search compares text as stored or after RemoveIhrab strips marks.
 */
namespace LorraTec.Enums
{
    public enum IhrabMatch { WithIhrab, WithoutIhrab }
}
