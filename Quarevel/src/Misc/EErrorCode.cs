namespace Quarevel.Misc
{
    /// <summary>
    /// Error codes the image engine returns.
    /// </summary>
    public enum EErrorCode
    {
        smart_ret_out_of_memory = -4,
    }
}
