/*
 * Declares display-theme storage: two asynchronous saves returning int, one general and one per
 * user, and two reads that return a DataSet and a DataTable.
 */
using HighriseAPI.Models.Entity;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace HighriseAPI.Models.DataModel.Interface
{
    public interface IThemeRepo
    {
        Task<int> SaveDisplayTheme(Dictionary<string, dynamic> objData);
        Task<int> SaveDisplayThemeUser(Dictionary<string, dynamic> objData);
        DataSet GetDisplayTheme(Dictionary<string, dynamic> objData);
        DataTable GetDisplayThemeUser(Dictionary<string, dynamic> objData);
    }
}
