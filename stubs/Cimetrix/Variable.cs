// Stand-in for Cimetrix's framework (Cimetrix.CimControlFramework.Data): a small working replacement with only what src/ calls.
namespace Cimetrix.CimControlFramework.Data
{
    /// <summary>An equipment data variable.</summary>
    public class Variable
    {
        public object Value { get; set; }
    }
}
