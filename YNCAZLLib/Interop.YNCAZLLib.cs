namespace YNCAZLLib
{
    /// <summary>
    /// Managed event view that the event provider implements; no event of the source is declared.
    /// </summary>
    public interface _IYNCAZLCOMEvents_Event
    {
    }
}
