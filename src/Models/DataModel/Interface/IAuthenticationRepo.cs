/*
 * Declares the data-access contract for sign-in and licensing: user lookup, module and menu lists,
 * license activation and usage, login status and sessions, page and process rights, membership
 * updates and login notifications. Members mix dictionary parameters with explicit string,
 * DataTable and DateTime arguments, and return DataTable, DataSet or int results.
 */
using System;
using System.Collections.Generic;
using System.Data;
using HighriseAPI.Models.Entity;

namespace HighriseAPI.Models.DataModel.Interface
{
    public interface IAuthenticationRepo
    {
        DataTable GetUser(Login objLogin);
        DataTable GetModuleList(Dictionary<string, dynamic> objData);
        DataTable GetSubscribedMenuList(Dictionary<string, dynamic> objData);
        DataTable GetSubscribedModuleList(Dictionary<string, dynamic> objData);
        DataTable License_Activation_InsertUpdate(string License_Key, string Activation_Details);
        int License_MenuSubcription_InsertUpdate(string License_Key, DataTable dt);
        int UpdateLicenseKey(Dictionary<string, dynamic> objData);
        DataTable GetModuleListByUserId(string UserId, string RightId);
        /// <summary>
        /// Returns a DataSet built from the license key, user name, IP address and a browser
        /// fingerprint key.
        /// </summary>
        DataSet License_Usage_Type1(string License_Key, string User_Name, string IPAddress, string BrowserFingerPrintKey);
        DataTable UpdateLoginStatus(Dictionary<string, dynamic> objData);
        DataTable Getlicactivationdetails(string License_Key);
        DataTable GetPageSecurity_ByUserId(Dictionary<string, dynamic> objData);
        DataTable GetProcessList_ByUserId(Dictionary<string, dynamic> objData);
        /// <summary>
        /// Takes the login outcome and the attempt-window settings as separate arguments, together
        /// with three DateTime values.
        /// </summary>
        int Membership_UpdateUserInfo(string ApplicationName, string UserName, bool IsPasswordCorrect, bool UpdateLastLoginActivityDate, int MaxInvalidPasswordAttempts, int PasswordAttemptWindow, DateTime CurrentTimeUtc, DateTime LastLoginDate, DateTime LastActivityDate);
        DataTable KillOldSession(Dictionary<string, dynamic> objData);
        int SaveLoginNotification(SPCall objData);
        DataSet GetLoginNotificationList(Dictionary<string, dynamic> objData);
        int SaveLoginNotificationLog(SPCall objData);
    }
}
