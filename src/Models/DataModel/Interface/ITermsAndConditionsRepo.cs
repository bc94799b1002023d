/*
 * Declares terms-and-conditions operations on headers, details and masters, each returning a
 * DataSet. All take a dictionary except TAndC_Detail_InsertUpdate, which takes an SPCall.
 */
using HighriseAPI.Models.Entity;
using System.Collections.Generic;
using System.Data;

namespace HighriseAPI.Models.DataModel.Interface
{
    public interface ITermsAndConditionsRepo
    {
        DataSet TAndC_Details_Get(Dictionary<string, dynamic> objData);
        DataSet TAndC_Master_Save(Dictionary<string, dynamic> objData);
        DataSet TAndC_Header_Delete(Dictionary<string, dynamic> objData);
        DataSet TAndC_Header_InsertUpdate(Dictionary<string, dynamic> objData);
        DataSet TAndC_Header_Get(Dictionary<string, dynamic> objData);
        DataSet TAndC_Detail_InsertUpdate(SPCall objData);
    }
}
