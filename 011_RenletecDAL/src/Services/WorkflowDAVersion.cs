/*
 * Declares one workflow version value, 2, and no zero member.
 */
namespace Renletec.DAL.Services
{
    public enum WorkflowDAVersion
    {
        DA_VER2 = 2
    }
}
