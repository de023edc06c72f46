/*
 * Pass/fail outcome codes, with Pass as 0 and Failed as 1.
 */
namespace TALTALOR.Common.ResultHandling
{
    public enum ResultStatus
    {
        Pass = 0,
        Failed = 1
    }
}
