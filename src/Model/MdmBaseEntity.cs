namespace NORRAREL.Automation.Model
{
    /// <summary>
    /// Base class of the master-data rules; nothing here reads a member of it.
    /// </summary>
    public class MdmBaseEntity
    {
    }
}
