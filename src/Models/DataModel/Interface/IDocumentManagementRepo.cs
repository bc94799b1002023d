/*
 * Declares the data access DocumentsController relies on: dictionary-driven queries that return a
 * DataTable, an int count from RemoveDocument, two asynchronous config saves, and void calls that
 * can signal failure only by throwing.
 */
using HighriseAPI.Models.Entity;
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;

namespace HighriseAPI.Models.DataModel.Interface
{
    public interface IDocumentManagementRepo
    {
        DataTable GetDocSubTypesList(Dictionary<string, dynamic> objData);

        DataTable GetDocumentLogDetails(Dictionary<string, dynamic> objData);
        DataTable GetProcessListByUserId(Dictionary<string, dynamic> objData);
        /// <summary>
        /// The controller reads Default_Location and MaxFileSize from the first row and treats an
        /// empty table as an unset path.
        /// </summary>
        DataTable GetDocumentPath(Dictionary<string, dynamic> objData);
        int RemoveDocument(Dictionary<string, dynamic> objData);
        /// <summary>
        /// Receives one entry per uploaded file; the controller sends the returned table back to
        /// the client.
        /// </summary>
        DataTable SaveDocumentData(List<DocumentLog> lstDocumentLog);
        DataTable GetDocumentPathList(Dictionary<string, dynamic> objData);
        Task<int> SaveSubDocumentConfig(Dictionary<string, dynamic> objData);
        void InitDocumentTypes(Dictionary<string, dynamic> objData);
        void Doc_Sub_Types_Delete(Dictionary<string, dynamic> objData);
        Task<int> SaveDocumentConfig(Dictionary<string, dynamic> objData);
    }
}
