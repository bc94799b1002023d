/*
 * Declares one asynchronous query that returns a DataTable for a dictionary of parameters.
 */
using HighriseAPI.Models.Entity;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace HighriseAPI.Models.DataModel.Interface
{
    public interface ISpecificationRepo
    {
        Task<DataTable> GetSpecification(Dictionary<string, dynamic> objData);
    }
}
