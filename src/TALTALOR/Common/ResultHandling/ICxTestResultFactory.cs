/*
 * Builds a result of type T from LValue parameter names and their values.
 */
using Cimetrix.Value;

namespace TALTALOR.Common.ResultHandling
{
    public interface ICxTestResultFactory<T> where T : ICxTestResult
    {
        T Create(LValue parameterNames, LValue parameterValues);
    }
}
