/*
 * Declares a single query that returns a DataTable for a dictionary of parameters.
 */
using System.Collections.Generic;
using System.Data;
using HighriseAPI.Models.Entity;

namespace HighriseAPI.Models.DataModel.Interface
{
    public interface IDataStudioRepo
    {
        DataTable GetDetailForDataStudio(Dictionary<string, dynamic> objData);
    }
}
