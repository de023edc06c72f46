/*
 * Contract for report elements that list their report parameter names.
 */
using System.Collections.Generic;

namespace TALTALOR.Common.ResultHandling
{
    public interface ITestReportElement
    {
        List<string> GetTestReportParameterNames();
    }
}
