/*
 * Contract for a test result that exposes LValue parameter names and values, extra parameters and
 * reflected properties.
 */
using Cimetrix.Value;
using System.Collections.Generic;
using System.Reflection;

namespace TALTALOR.Common.ResultHandling
{
    public interface ICxTestResult
    {
        LValue GetCxParameterNames();
        LValue GetCxParameterValues();
        Dictionary<string, object> AdditionalParameters { get; set; }
        PropertyInfo[] GetCxPropertyInfo();
    }
}
