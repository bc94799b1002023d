/*
 * Declares an installation-details query and a void ExecuteSQL that takes a source path and a file
 * name.
 */
using System.Collections.Generic;
using System.Data;

namespace HighriseAPI.Models.DataModel.Interface
{
    public interface IPatchRepo
    {
        DataTable GetInstallationDetails(Dictionary<string, dynamic> objData);
        void ExecuteSQL(string SourcePath, string filename);
    }
}
