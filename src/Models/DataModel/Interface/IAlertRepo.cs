/*
 * Declares the data-access contract for alerts: event and trigger configuration, alert trays and
 * notifications, audiences, WhatsApp and email templates and accounts, and instant email or SMS
 * sends. Most members take a string-keyed dictionary of parameters and return a DataTable or
 * DataSet. A few take SPCall or SendInstanceAlert objects, three return BaseResponse directly, and
 * DeleteTrigger and SaveTrigger are asynchronous.
 */
using System.Collections.Generic;
using System.Data;
using System.Threading.Tasks;
using HighriseAPI.Models.Entity;

namespace HighriseAPI.Models.DataModel.Interface
{
    public interface IAlertRepo
    {
        /// <summary>
        /// Takes an SPCall rather than a dictionary and returns an int, as SaveWhatsappParameters
        /// does.
        /// </summary>
        int SaveEventConfig(SPCall objData);
        /// <summary>
        /// Returns a DataSet, so one call may yield several result tables.
        /// </summary>
        DataSet GetConfig_For(Dictionary<string, dynamic> objData);
        DataSet GetAlertTray(Dictionary<string, dynamic> objData);
        DataSet GetAudiunceMasterData(Dictionary<string, dynamic> objData);
        DataSet GetAudiunce(Dictionary<string, dynamic> objData);
        int Tray_Delete(Dictionary<string, dynamic> objData);
        DataTable VerifyAlertSend(Dictionary<string, dynamic> objData);
        DataTable OTP_Validate(Dictionary<string, dynamic> objData);

        DataTable SaveEventTransaction(Dictionary<string, dynamic> objData);
        DataTable GetMasterDropDownList(Dictionary<string, dynamic> objData);
        DataTable GetEventConfigurationData(Dictionary<string, dynamic> objData);

        /// <summary>
        /// Returns a BaseResponse itself rather than raw data, as SendInstanceEmail and
        /// SendInstanceSMS do.
        /// </summary>
        BaseResponse InitEvents(Dictionary<string, dynamic> objData);

        DataTable GetTransactionAlertDetails(Dictionary<string, dynamic> objData);

        DataTable GetTransactionAlert(Dictionary<string, dynamic> objData);
        DataTable GetAccountlist(Dictionary<string, dynamic> objData);
        DataTable GetFrequencyMaster(Dictionary<string, dynamic> objData);
        DataTable GetRecipientsMaster(Dictionary<string, dynamic> objData);
        /// <summary>
        /// Asynchronous, like SaveTrigger; callers await the int result.
        /// </summary>
        Task<int> DeleteTrigger(Dictionary<string, dynamic> objData);
        Task<int> SaveTrigger(Dictionary<string, dynamic> objData);
        DataTable GetEntityList(Dictionary<string, dynamic> objData);
        DataTable GetCompanyList(Dictionary<string, dynamic> objData);
        DataTable GetProjectListByConfiguration(Dictionary<string, dynamic> objData);
        DataTable GetCompanyListByConfiguration(Dictionary<string, dynamic> objData);
        DataTable GetEventListFilter(Dictionary<string, dynamic> objData);
        DataTable GetEventList(Dictionary<string, dynamic> objData);
        DataTable GetConfiguration(Dictionary<string, dynamic> objData);
        DataSet GetTriggers(Dictionary<string, dynamic> objData);
        DataTable GetWhatsappTemplateType(Dictionary<string, dynamic> objData);
        DataTable BindWTPareameters(Dictionary<string, dynamic> objData);
        DataTable GetWTParameters(Dictionary<string, dynamic> objData);
        DataTable GetWhatsappAccountlist(Dictionary<string, dynamic> objData);
        int SaveWhatsappParameters(SPCall objData);
        DataTable GetEmailTemplateDropdown(Dictionary<string, dynamic> objData);
        DataTable LoadEmailTemplateDetails(Dictionary<string, dynamic> objData);
        DataTable GetEmailAccountlist(Dictionary<string, dynamic> objData);
        DataTable GetToEmailAccountlist(Dictionary<string, dynamic> objData);
        int SaveConfiguration(Dictionary<string, dynamic> objData);
        BaseResponse SendInstanceEmail(SendInstanceAlert objData);
        BaseResponse SendInstanceSMS(SendInstanceAlert objFilter);
        /// <summary>
        /// Returns nothing, so as with MarkRead_Notification its only failure signal is an
        /// exception.
        /// </summary>
        void AllMarkRead_Notification(Dictionary<string, dynamic> objData);
        void MarkRead_Notification(Dictionary<string, dynamic> objData);
        DataTable GeAlert_Log(Dictionary<string, dynamic> objData);
    }
}
