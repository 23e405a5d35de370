namespace Splendor
{
    /// <summary>
    /// The operate value of MatchedConfirmReq and MatchedConfirmNotify.
    /// </summary>
    public enum MatchedConfirmOperate
    {
        confirm = 1,
        reject = 2,
    }
}
