/*
 * Declares a switch category enum that has no named members.
 */
namespace SOLNOTEC.BaseClass
{
    public enum SOLNOTECSwitchCat
    {
    }
}
