/*
 * Declares saving an error record, which returns an int, and fetching error-log details as a
 * DataTable.
 */
using HighriseAPI.Models.Entity;
using System.Data;

namespace HighriseAPI.Models.DataModel.Interface
{
    public interface IErrorLogRepo
    {
        int InsertUpdateErrorLog(ErrorMessage objErrorMessage);
        DataTable GetErrorLogDetails(ErrorMessageDetails objErrorMessageDetails);
    }
}
