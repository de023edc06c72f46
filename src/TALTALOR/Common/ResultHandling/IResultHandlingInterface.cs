/*
 * Declares a handler's reporting steps: single-point and total reports to UI and host, CSV saving
 * and reading result configuration.
 */
using Cimetrix.Value;

namespace TALTALOR.Common.ResultHandling
{
    public interface IResultHandlingInterface
    {
        void SendSinglePointReportToUI();

        void SendSinglePointReportToHost();

        void SendTotalReportToUI();

        void SendTotalReportToHost();

        void SaveTotalReportToCSV();

        void ReadResultConfiguration();
    }
}
