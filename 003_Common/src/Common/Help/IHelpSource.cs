/*
 * Contract for objects that expose a read-only HelpId.
 */
namespace Common.Help
{
    public interface IHelpSource
    {
        HelpId HelpId { get; }
    }
}
