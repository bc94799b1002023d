-- Admintool: users, sign-in, licence, modules and rights, notifications, error log, installation.
-- Re-loadable: tables are created when missing, procedures dropped and created.
CREATE DATABASE IF NOT EXISTS admintool;
USE admintool;

CREATE TABLE IF NOT EXISTS ErrorLog (
  ErrorLogId INT AUTO_INCREMENT PRIMARY KEY,
  ErrorMessageID INT NOT NULL DEFAULT 0,
  ErrorMessageDescription TEXT,
  ProductName VARCHAR(200),
  ProductVersion VARCHAR(50),
  ModuleName VARCHAR(200),
  ModuleVersion VARCHAR(50),
  ErrorHostAddress VARCHAR(200),
  ErrorMessageDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS Roles (
  RoleId INT PRIMARY KEY,
  GUID INT NOT NULL,
  RoleName VARCHAR(200) NOT NULL
);

CREATE TABLE IF NOT EXISTS Users (
  UserId INT PRIMARY KEY,
  GUID INT NOT NULL,
  UserName VARCHAR(200) NOT NULL UNIQUE,
  Password VARCHAR(200) NOT NULL,
  Email VARCHAR(200),
  RoleId INT,
  LicenseKey VARCHAR(200),
  InstallationId VARCHAR(50),
  Currency VARCHAR(20),
  TermsConditions BOOLEAN NOT NULL DEFAULT TRUE,
  LastPasswordChangedDate DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  IsLockedOut BOOLEAN NOT NULL DEFAULT FALSE,
  LastLockoutDate DATETIME,
  FailedPasswordAttemptCount INT NOT NULL DEFAULT 0,
  FailedPasswordAttemptWindowStart DATETIME,
  LastLoginDate DATETIME,
  LastActivityDate DATETIME
);

-- A licence's usage limit (not its activation details, which come only from the licensing server)
CREATE TABLE IF NOT EXISTS Licenses (
  License_Key VARCHAR(200) PRIMARY KEY,
  License_Type VARCHAR(50),
  ConcurrencyCount INT NOT NULL DEFAULT 1
);

CREATE TABLE IF NOT EXISTS LicenseMenuSubscription (
  LicenseKey VARCHAR(200) NOT NULL,
  ModuleID VARCHAR(50),
  MenuLevel INT,
  Menu TEXT
);

CREATE TABLE IF NOT EXISTS Modules (
  Module_Id INT NOT NULL,
  GUID INT NOT NULL,
  Module_Name VARCHAR(200) NOT NULL,
  Display_Order INT NOT NULL DEFAULT 0,
  PRIMARY KEY (GUID, Module_Id)
);

CREATE TABLE IF NOT EXISTS Menus (
  Menu_Id INT NOT NULL,
  GUID INT NOT NULL,
  Module_Id INT NOT NULL,
  Parent_Menu_Id INT NOT NULL DEFAULT 0,
  Menu_Name VARCHAR(200) NOT NULL,
  Page_Name VARCHAR(200),
  Display_Order INT NOT NULL DEFAULT 0,
  PRIMARY KEY (GUID, Menu_Id)
);

CREATE TABLE IF NOT EXISTS UserModuleRights (
  GUID INT NOT NULL,
  UserId INT NOT NULL,
  Module_Id INT NOT NULL,
  PRIMARY KEY (GUID, UserId, Module_Id)
);

CREATE TABLE IF NOT EXISTS UserMenuRights (
  GUID INT NOT NULL,
  UserId INT NOT NULL,
  Menu_Id INT NOT NULL,
  Is_View BOOLEAN NOT NULL DEFAULT TRUE,
  Is_Add BOOLEAN NOT NULL DEFAULT FALSE,
  Is_Edit BOOLEAN NOT NULL DEFAULT FALSE,
  Is_Delete BOOLEAN NOT NULL DEFAULT FALSE,
  PRIMARY KEY (GUID, UserId, Menu_Id)
);

CREATE TABLE IF NOT EXISTS LoginLog (
  LogID INT AUTO_INCREMENT PRIMARY KEY,
  UserID VARCHAR(50),
  GUID VARCHAR(50),
  LoggedIn BOOLEAN NOT NULL,
  IPAddress VARCHAR(100),
  MachineName VARCHAR(200),
  Browser VARCHAR(200),
  OperatingSystem VARCHAR(500),
  Remarks VARCHAR(500),
  ModuleId VARCHAR(50),
  LoginTime DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  LogoutTime DATETIME
);

CREATE TABLE IF NOT EXISTS LoginNotification (
  Notification_Id INT AUTO_INCREMENT PRIMARY KEY,
  GUID INT NOT NULL,
  Title VARCHAR(500),
  Message TEXT,
  From_Date DATETIME,
  To_Date DATETIME,
  Is_Active BOOLEAN NOT NULL DEFAULT TRUE,
  Created_By VARCHAR(200),
  Created_On DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS LoginNotificationAction (
  Action_Id INT AUTO_INCREMENT PRIMARY KEY,
  Notification_Id INT NOT NULL,
  GUID INT NOT NULL,
  UserId VARCHAR(50) NOT NULL,
  Action VARCHAR(100),
  Action_On DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS Companies (
  Company_Id INT NOT NULL,
  GUID INT NOT NULL,
  Company_Name VARCHAR(200) NOT NULL,
  PRIMARY KEY (GUID, Company_Id)
);

CREATE TABLE IF NOT EXISTS Projects (
  Project_Id INT NOT NULL,
  GUID INT NOT NULL,
  Company_Id INT NOT NULL,
  Project_Name VARCHAR(200) NOT NULL,
  PRIMARY KEY (GUID, Project_Id)
);

CREATE TABLE IF NOT EXISTS UserRightItems (
  GUID INT NOT NULL,
  UserId INT NOT NULL,
  Company_Id INT NOT NULL,
  PRIMARY KEY (GUID, UserId, Company_Id)
);

-- This installation (Installation_Id in appsettings.json)
CREATE TABLE IF NOT EXISTS Installation (
  Installation_Id INT PRIMARY KEY,
  Installation_Name VARCHAR(200) NOT NULL
);
INSERT IGNORE INTO Installation VALUES (1001, 'Highrise');

CREATE TABLE IF NOT EXISTS TAndC_Header (
  Header_Id INT AUTO_INCREMENT PRIMARY KEY,
  GUID INT NOT NULL,
  Title VARCHAR(500) NOT NULL,
  Module_Id INT,
  Is_Active BOOLEAN NOT NULL DEFAULT TRUE,
  Created_By VARCHAR(200)
);

CREATE TABLE IF NOT EXISTS TAndC_Detail (
  Detail_Id INT AUTO_INCREMENT PRIMARY KEY,
  GUID INT NOT NULL,
  Header_Id INT NOT NULL,
  Sr_No INT NOT NULL DEFAULT 0,
  Description TEXT NOT NULL
);

-- The terms and conditions chosen for a document (Ref_Type, Ref_Id)
CREATE TABLE IF NOT EXISTS TAndC_Master (
  GUID INT NOT NULL,
  Ref_Type VARCHAR(50) NOT NULL,
  Ref_Id INT NOT NULL,
  Header_Id INT NOT NULL,
  PRIMARY KEY (GUID, Ref_Type, Ref_Id)
);

CREATE TABLE IF NOT EXISTS DisplayTheme (
  Theme_Id INT NOT NULL,
  GUID INT NOT NULL,
  Theme_Name VARCHAR(100) NOT NULL,
  Primary_Color VARCHAR(20),
  Secondary_Color VARCHAR(20),
  Font_Family VARCHAR(100),
  Font_Size VARCHAR(20),
  Is_Default BOOLEAN NOT NULL DEFAULT FALSE,
  PRIMARY KEY (GUID, Theme_Id)
);

CREATE TABLE IF NOT EXISTS DisplayThemeUser (
  GUID INT NOT NULL,
  UserId INT NOT NULL,
  Theme_Id INT NOT NULL,
  PRIMARY KEY (GUID, UserId)
);

DELIMITER $$

DROP PROCEDURE IF EXISTS SP_InsertUpdate_ErrorMessage $$
CREATE PROCEDURE SP_InsertUpdate_ErrorMessage(IN ErrorMessageID INT, IN ErrorMessageDescription TEXT,
  IN ProductName VARCHAR(200), IN ProductVersion VARCHAR(50), IN ModuleName VARCHAR(200),
  IN ModuleVersion VARCHAR(50), IN ErrorHostAddress VARCHAR(200), IN ErrorMessageDate DATETIME)
BEGIN
  IF IFNULL(ErrorMessageID, 0) > 0 AND EXISTS (SELECT 1 FROM ErrorLog e WHERE e.ErrorLogId = ErrorMessageID) THEN
    UPDATE ErrorLog e SET e.ErrorMessageDescription = ErrorMessageDescription, e.ProductName = ProductName,
      e.ProductVersion = ProductVersion, e.ModuleName = ModuleName, e.ModuleVersion = ModuleVersion,
      e.ErrorHostAddress = ErrorHostAddress, e.ErrorMessageDate = IFNULL(ErrorMessageDate, NOW())
    WHERE e.ErrorLogId = ErrorMessageID;
  ELSE
    INSERT INTO ErrorLog (ErrorMessageID, ErrorMessageDescription, ProductName, ProductVersion, ModuleName,
      ModuleVersion, ErrorHostAddress, ErrorMessageDate)
    VALUES (IFNULL(ErrorMessageID, 0), ErrorMessageDescription, ProductName, ProductVersion, ModuleName,
      ModuleVersion, ErrorHostAddress, IFNULL(ErrorMessageDate, NOW()));
  END IF;
END $$

DROP PROCEDURE IF EXISTS SP_GetErrorLog $$
CREATE PROCEDURE SP_GetErrorLog(IN ModuleName VARCHAR(200), IN ErrorMessageID INT, IN FromDate DATETIME,
  IN ToDate DATETIME, IN ModuleVersion VARCHAR(50), IN ErrorMessage TEXT)
BEGIN
  SELECT e.ErrorLogId, e.ErrorMessageID, e.ErrorMessageDescription, e.ProductName, e.ProductVersion,
         e.ModuleName, e.ModuleVersion, e.ErrorHostAddress, e.ErrorMessageDate
  FROM ErrorLog e
  WHERE (IFNULL(ModuleName, '') = '' OR e.ModuleName = ModuleName)
    AND (IFNULL(ErrorMessageID, 0) = 0 OR e.ErrorLogId = ErrorMessageID OR e.ErrorMessageID = ErrorMessageID)
    AND (FromDate IS NULL OR e.ErrorMessageDate >= FromDate)
    AND (ToDate IS NULL OR e.ErrorMessageDate <= ToDate)
    AND (IFNULL(ModuleVersion, '') = '' OR e.ModuleVersion = ModuleVersion)
    AND (IFNULL(ErrorMessage, '') = '' OR e.ErrorMessageDescription LIKE CONCAT('%', ErrorMessage, '%'))
  ORDER BY e.ErrorMessageDate DESC, e.ErrorLogId DESC;
END $$

DROP PROCEDURE IF EXISTS SP_Web_Login $$
CREATE PROCEDURE SP_Web_Login(IN UserName VARCHAR(200), IN OrgCode VARCHAR(200), IN AuthKey VARCHAR(500),
  IN SessionUserId VARCHAR(50), IN SessionLogId VARCHAR(50), IN ModuleId VARCHAR(50), IN IPAddress VARCHAR(100),
  IN MachineName VARCHAR(200), IN Browser VARCHAR(200), IN Password VARCHAR(200))
BEGIN
  SELECT u.LicenseKey, u.GUID, u.InstallationId, u.UserId, u.RoleId, r.RoleName, u.UserName, u.Currency,
         u.TermsConditions, u.LastPasswordChangedDate
  FROM Users u LEFT JOIN Roles r ON r.RoleId = u.RoleId
  WHERE u.UserName = UserName AND BINARY u.Password = BINARY Password AND u.IsLockedOut = FALSE;
END $$

DROP PROCEDURE IF EXISTS aspnet_Membership_UpdateUserInfo $$
CREATE PROCEDURE aspnet_Membership_UpdateUserInfo(IN ApplicationName VARCHAR(200), IN UserName VARCHAR(200),
  IN IsPasswordCorrect BOOLEAN, IN UpdateLastLoginActivityDate BOOLEAN, IN MaxInvalidPasswordAttempts INT,
  IN PasswordAttemptWindow INT, IN CurrentTimeUtc DATETIME, IN LastLoginDate DATETIME, IN LastActivityDate DATETIME)
BEGIN
  IF IsPasswordCorrect THEN
    UPDATE Users u SET u.FailedPasswordAttemptCount = 0, u.FailedPasswordAttemptWindowStart = NULL,
      u.LastLoginDate = IF(UpdateLastLoginActivityDate, LastLoginDate, u.LastLoginDate),
      u.LastActivityDate = IF(UpdateLastLoginActivityDate, LastActivityDate, u.LastActivityDate)
    WHERE u.UserName = UserName AND u.IsLockedOut = FALSE;
  ELSE
    UPDATE Users u SET
      u.FailedPasswordAttemptCount = IF(u.FailedPasswordAttemptWindowStart IS NULL
        OR CurrentTimeUtc > u.FailedPasswordAttemptWindowStart + INTERVAL PasswordAttemptWindow MINUTE, 1, u.FailedPasswordAttemptCount + 1),
      u.FailedPasswordAttemptWindowStart = IF(u.FailedPasswordAttemptCount = 1, CurrentTimeUtc, u.FailedPasswordAttemptWindowStart),
      u.IsLockedOut = (u.FailedPasswordAttemptCount >= MaxInvalidPasswordAttempts),
      u.LastLockoutDate = IF(u.FailedPasswordAttemptCount >= MaxInvalidPasswordAttempts, CurrentTimeUtc, u.LastLockoutDate),
      u.LastActivityDate = IF(UpdateLastLoginActivityDate, LastActivityDate, u.LastActivityDate)
    WHERE u.UserName = UserName AND u.IsLockedOut = FALSE;
  END IF;
END $$

DROP PROCEDURE IF EXISTS SP_Web_MenuSubcriptionInsertNew1 $$
CREATE PROCEDURE SP_Web_MenuSubcriptionInsertNew1(IN LicenseKey VARCHAR(200), IN Typ_MS LONGTEXT)
BEGIN
  DELETE FROM LicenseMenuSubscription WHERE LicenseMenuSubscription.LicenseKey = LicenseKey;
  INSERT INTO LicenseMenuSubscription (LicenseKey, ModuleID, MenuLevel, Menu)
  SELECT LicenseKey, t.ModuleID, t.MenuLevel, t.Menu
  FROM JSON_TABLE(IFNULL(Typ_MS, '[]'), '$[*]' COLUMNS (ModuleID VARCHAR(50) PATH '$[0]',
    MenuLevel INT PATH '$[1]', Menu TEXT PATH '$[2]')) t;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetModules $$
CREATE PROCEDURE SP_Web_GetModules(IN GUID INT)
BEGIN
  SELECT m.Module_Id, m.Module_Name, m.Display_Order FROM Modules m
  WHERE m.GUID = GUID ORDER BY m.Display_Order, m.Module_Id;
END $$

DROP PROCEDURE IF EXISTS sp_Web_LoadModuleWiseMenu $$
CREATE PROCEDURE sp_Web_LoadModuleWiseMenu(IN GUID INT, IN UserId INT, IN ModuleId INT)
BEGIN
  SELECT mn.Menu_Id, mn.Module_Id, mn.Parent_Menu_Id, mn.Menu_Name, mn.Page_Name, mn.Display_Order
  FROM Menus mn JOIN UserMenuRights r ON r.GUID = mn.GUID AND r.Menu_Id = mn.Menu_Id AND r.UserId = UserId
  WHERE mn.GUID = GUID AND mn.Module_Id = ModuleId AND r.Is_View
  ORDER BY mn.Parent_Menu_Id, mn.Display_Order, mn.Menu_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_LoadSubscribedModulesByUserId $$
CREATE PROCEDURE SP_Web_LoadSubscribedModulesByUserId(IN GUID INT, IN UserId INT)
BEGIN
  SELECT m.Module_Id, m.Module_Name, m.Display_Order
  FROM Modules m JOIN UserModuleRights r ON r.GUID = m.GUID AND r.Module_Id = m.Module_Id AND r.UserId = UserId
  WHERE m.GUID = GUID ORDER BY m.Display_Order, m.Module_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetModuleList_ByUserId $$
CREATE PROCEDURE SP_Web_GetModuleList_ByUserId(IN UserId INT, IN Right_Id INT)
BEGIN
  SELECT m.Module_Id, m.Module_Name
  FROM Users u JOIN UserModuleRights r ON r.GUID = u.GUID AND r.UserId = u.UserId
  JOIN Modules m ON m.GUID = r.GUID AND m.Module_Id = r.Module_Id
  WHERE u.UserId = UserId AND (IFNULL(Right_Id, 0) = 0 OR r.Module_Id = Right_Id);
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetProcessList_ByUserId $$
CREATE PROCEDURE SP_Web_GetProcessList_ByUserId(IN GUID INT, IN UserId INT, IN ModuleId INT)
BEGIN
  SELECT mn.Menu_Id AS Process_Id, mn.Menu_Name AS Process_Name, mn.Module_Id, mn.Page_Name,
         r.Is_View, r.Is_Add, r.Is_Edit, r.Is_Delete
  FROM Menus mn JOIN UserMenuRights r ON r.GUID = mn.GUID AND r.Menu_Id = mn.Menu_Id AND r.UserId = UserId
  WHERE mn.GUID = GUID AND (IFNULL(ModuleId, 0) = 0 OR mn.Module_Id = ModuleId)
  ORDER BY mn.Module_Id, mn.Display_Order, mn.Menu_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetPageSecurity_ByUserId $$
CREATE PROCEDURE SP_Web_GetPageSecurity_ByUserId(IN UserId INT, IN Right_Type VARCHAR(50), IN PageSecurityName VARCHAR(200))
BEGIN
  SELECT CAST(EXISTS (SELECT 1 FROM Menus mn JOIN UserModuleRights mr ON mr.GUID = mn.GUID
                        AND mr.Module_Id = mn.Module_Id AND mr.UserId = UserId
                      WHERE mn.Page_Name = PageSecurityName) AS SIGNED) AS Is_Module_Right,
         CAST(EXISTS (SELECT 1 FROM Menus mn JOIN UserMenuRights r ON r.GUID = mn.GUID
                        AND r.Menu_Id = mn.Menu_Id AND r.UserId = UserId
                      WHERE mn.Page_Name = PageSecurityName
                        AND CASE LOWER(IFNULL(Right_Type, '')) WHEN 'add' THEN r.Is_Add WHEN 'edit' THEN r.Is_Edit
                              WHEN 'delete' THEN r.Is_Delete ELSE r.Is_View END) AS SIGNED) AS Is_Menu_Right;
END $$

DROP PROCEDURE IF EXISTS SP_Web_UpdateLogin $$
CREATE PROCEDURE SP_Web_UpdateLogin(IN UserID VARCHAR(50), IN LoggedIn INT, IN GUID VARCHAR(50),
  IN IPAddress VARCHAR(100), IN MachineName VARCHAR(200), IN Browser VARCHAR(200), IN OperatingSystem VARCHAR(500),
  IN Remarks VARCHAR(500), IN LogID INT, IN ModuleId VARCHAR(50))
BEGIN
  IF IFNULL(LogID, 0) > 0 THEN
    UPDATE LoginLog l SET l.LoggedIn = (IFNULL(LoggedIn, 0) <> 0),
      l.LogoutTime = IF(IFNULL(LoggedIn, 0) = 0, NOW(), NULL), l.Remarks = IFNULL(Remarks, l.Remarks)
    WHERE l.LogID = LogID;
    SELECT LogID AS LogID;
  ELSE
    IF IFNULL(LoggedIn, 0) = 0 THEN
      UPDATE LoginLog l SET l.LoggedIn = FALSE, l.LogoutTime = NOW(), l.Remarks = Remarks
      WHERE l.UserID = UserID AND l.LoggedIn AND l.LogoutTime IS NULL;
    END IF;
    INSERT INTO LoginLog (UserID, GUID, LoggedIn, IPAddress, MachineName, Browser, OperatingSystem, Remarks, ModuleId, LogoutTime)
    VALUES (UserID, GUID, IFNULL(LoggedIn, 0) <> 0, IPAddress, MachineName, Browser, OperatingSystem, Remarks, ModuleId,
      IF(IFNULL(LoggedIn, 0) = 0, NOW(), NULL));
    SELECT LAST_INSERT_ID() AS LogID;
  END IF;
END $$

DROP PROCEDURE IF EXISTS SP_Web_KillOldSession $$
CREATE PROCEDURE SP_Web_KillOldSession(IN UserID VARCHAR(50), IN AccessToken TEXT, IN GUID VARCHAR(50))
BEGIN
  SELECT l.LogID, l.UserID, l.GUID, l.IPAddress, l.MachineName, l.Browser, l.LoginTime
  FROM LoginLog l WHERE l.UserID = UserID AND l.LoggedIn AND l.LogoutTime IS NULL;
  UPDATE LoginLog l SET l.LoggedIn = FALSE, l.LogoutTime = NOW(), l.Remarks = 'Session killed'
  WHERE l.UserID = UserID AND l.LoggedIn AND l.LogoutTime IS NULL;
END $$

DROP PROCEDURE IF EXISTS SP_Web_License_Usage_Type1 $$
CREATE PROCEDURE SP_Web_License_Usage_Type1(IN License_Key VARCHAR(200), IN User_Name VARCHAR(200),
  IN IPAddress VARCHAR(100), IN BrowserFingerPrintKey VARCHAR(500))
BEGIN
  DECLARE limitCount INT DEFAULT (SELECT ConcurrencyCount FROM Licenses WHERE Licenses.License_Key = License_Key);
  -- the user's open sessions on another machine or browser
  SELECT l.LogID, l.UserID, l.IPAddress, l.LoginTime
  FROM LoginLog l JOIN Users u ON CAST(u.UserId AS CHAR) = l.UserID
  WHERE u.UserName = User_Name AND l.LoggedIn AND l.LogoutTime IS NULL
    AND (IFNULL(l.IPAddress, '') <> IFNULL(IPAddress, '') OR IFNULL(l.OperatingSystem, '') <> IFNULL(BrowserFingerPrintKey, ''));
  -- the licence's open sessions, when they reach its concurrency limit
  SELECT l.LogID, l.UserID, l.IPAddress, l.LoginTime
  FROM LoginLog l JOIN Users u ON CAST(u.UserId AS CHAR) = l.UserID
  WHERE u.LicenseKey = License_Key AND l.LoggedIn AND l.LogoutTime IS NULL
    AND (SELECT COUNT(*) FROM LoginLog o JOIN Users ou ON CAST(ou.UserId AS CHAR) = o.UserID
         WHERE ou.LicenseKey = License_Key AND o.LoggedIn AND o.LogoutTime IS NULL) >= IFNULL(limitCount, 0);
  SELECT s.License_Key, s.License_Type, s.ConcurrencyCount FROM Licenses s WHERE s.License_Key = License_Key;
END $$

DROP PROCEDURE IF EXISTS SP_Web_UpdateLicenseKey $$
CREATE PROCEDURE SP_Web_UpdateLicenseKey(IN GUID INT, IN UserId INT, IN LicenseKey VARCHAR(200))
BEGIN
  UPDATE Users u SET u.LicenseKey = LicenseKey WHERE u.GUID = GUID AND (IFNULL(UserId, 0) = 0 OR u.UserId = UserId);
END $$

DROP PROCEDURE IF EXISTS SP_HighriseERP_Notification_Insert $$
CREATE PROCEDURE SP_HighriseERP_Notification_Insert(IN GUID INT, IN Notification_Id INT, IN Title VARCHAR(500),
  IN Message TEXT, IN From_Date DATETIME, IN To_Date DATETIME, IN Is_Active BOOLEAN, IN Created_By VARCHAR(200))
BEGIN
  IF IFNULL(Notification_Id, 0) > 0 THEN
    UPDATE LoginNotification n SET n.Title = Title, n.Message = Message, n.From_Date = From_Date, n.To_Date = To_Date,
      n.Is_Active = IFNULL(Is_Active, TRUE)
    WHERE n.Notification_Id = Notification_Id AND n.GUID = GUID;
  ELSE
    INSERT INTO LoginNotification (GUID, Title, Message, From_Date, To_Date, Is_Active, Created_By)
    VALUES (GUID, Title, Message, From_Date, To_Date, IFNULL(Is_Active, TRUE), Created_By);
  END IF;
END $$

DROP PROCEDURE IF EXISTS SP_HighriseERP_Notification_Dashbord $$
CREATE PROCEDURE SP_HighriseERP_Notification_Dashbord(IN GUID INT, IN UserId VARCHAR(50))
BEGIN
  SELECT n.Notification_Id, n.Title, n.Message, n.From_Date, n.To_Date, n.Created_By,
         (SELECT a.Action FROM LoginNotificationAction a WHERE a.Notification_Id = n.Notification_Id
            AND a.UserId = UserId ORDER BY a.Action_Id DESC LIMIT 1) AS User_Action
  FROM LoginNotification n
  WHERE n.GUID = GUID AND n.Is_Active
    AND (n.From_Date IS NULL OR n.From_Date <= NOW()) AND (n.To_Date IS NULL OR n.To_Date >= CURDATE())
  ORDER BY n.Notification_Id DESC;
  SELECT a.Action_Id, a.Notification_Id, a.Action, a.Action_On FROM LoginNotificationAction a
  WHERE a.GUID = GUID AND a.UserId = UserId ORDER BY a.Action_Id DESC;
END $$

DROP PROCEDURE IF EXISTS SP_HighriseERP_Notification_Action_Insert $$
CREATE PROCEDURE SP_HighriseERP_Notification_Action_Insert(IN GUID INT, IN Notification_Id INT, IN UserId VARCHAR(50), IN Action VARCHAR(100))
BEGIN
  INSERT INTO LoginNotificationAction (Notification_Id, GUID, UserId, Action) VALUES (Notification_Id, GUID, UserId, Action);
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetRightItems $$
CREATE PROCEDURE SP_Web_GetRightItems(IN GUID INT, IN UserId INT)
BEGIN
  SELECT c.Company_Id, c.Company_Name FROM Companies c
  JOIN UserRightItems r ON r.GUID = c.GUID AND r.Company_Id = c.Company_Id AND r.UserId = UserId
  WHERE c.GUID = GUID ORDER BY c.Company_Name;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetAllRoles $$
CREATE PROCEDURE SP_Web_GetAllRoles(IN GUID INT)
BEGIN
  SELECT r.RoleId, r.RoleName FROM Roles r WHERE r.GUID = GUID ORDER BY r.RoleName;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetEventwiseProjectwiseEmailIds $$
CREATE PROCEDURE SP_Web_GetEventwiseProjectwiseEmailIds(IN GUID INT, IN Event_Id INT, IN Project_Id INT)
BEGIN
  SELECT DISTINCT u.UserId, u.UserName, u.Email AS Email_Id FROM highrisealerts.EventConfig c
  JOIN Users u ON u.GUID = c.GUID AND FIND_IN_SET(u.RoleId, c.Recipients)
  WHERE c.GUID = GUID AND c.Event_Id = Event_Id AND (IFNULL(Project_Id, 0) = 0 OR c.Project_Id = Project_Id)
    AND c.Is_Active AND IFNULL(u.Email, '') <> '' ORDER BY u.UserName;
END $$

DROP PROCEDURE IF EXISTS SP_Event_Transaction_Insert_log $$
CREATE PROCEDURE SP_Event_Transaction_Insert_log(IN Transaction_Id INT, IN GUID INT, IN Schedule_Date DATETIME,
  IN Event_Id INT, IN Template_Id INT, IN Subject VARCHAR(500), IN Message TEXT, IN Alert_Type INT,
  IN Alert_From VARCHAR(200), IN Alert_To VARCHAR(1000), IN Alert_CC VARCHAR(1000), IN Alert_BCC VARCHAR(1000),
  IN User_Name VARCHAR(200), IN Ref_Id1 VARCHAR(100), IN Ref_Id2 VARCHAR(100), IN AttacheFileName TEXT,
  IN TrayId INT, IN Status INT, IN Remark VARCHAR(1000))
BEGIN
  INSERT INTO highrisealerts.Event_Transaction_Log (GUID, Schedule_Date, Event_Id, Template_Id, Subject, Message,
    Alert_Type, Alert_From, Alert_To, Alert_CC, Alert_BCC, User_Name, Ref_Id1, Ref_Id2, AttacheFileName, TrayId, Status, Remark)
  VALUES (GUID, Schedule_Date, Event_Id, Template_Id, Subject, Message, Alert_Type, Alert_From, Alert_To, Alert_CC,
    Alert_BCC, User_Name, Ref_Id1, Ref_Id2, AttacheFileName, TrayId, Status, Remark);
END $$

DROP PROCEDURE IF EXISTS SP_Web_DocTypes_InsertUpdate $$
CREATE PROCEDURE SP_Web_DocTypes_InsertUpdate(IN GUID INT, IN DocType_Id INT, IN DocType_Name VARCHAR(200),
  IN Default_Location VARCHAR(500), IN MaxFileSize INT, IN Is_Active BOOLEAN)
BEGIN
  IF EXISTS (SELECT 1 FROM teldarexadmin.DocumentTypes d WHERE d.GUID = GUID AND d.DocType_Id = DocType_Id) THEN
    UPDATE teldarexadmin.DocumentTypes d SET d.DocType_Name = IFNULL(DocType_Name, d.DocType_Name),
      d.Default_Location = Default_Location, d.MaxFileSize = IFNULL(MaxFileSize, 0), d.Is_Active = IFNULL(Is_Active, TRUE)
    WHERE d.GUID = GUID AND d.DocType_Id = DocType_Id;
  ELSE
    INSERT INTO teldarexadmin.DocumentTypes (DocType_Id, GUID, DocType_Name, Default_Location, MaxFileSize, Is_Active)
    VALUES (DocType_Id, GUID, DocType_Name, Default_Location, IFNULL(MaxFileSize, 0), IFNULL(Is_Active, TRUE));
  END IF;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetInstallationDetails $$
CREATE PROCEDURE SP_Web_GetInstallationDetails()
BEGIN
  SELECT i.Installation_Id, i.Installation_Name FROM Installation i ORDER BY i.Installation_Id;
END $$

DROP PROCEDURE IF EXISTS SP_TAndC_Header_InsertUpdate $$
CREATE PROCEDURE SP_TAndC_Header_InsertUpdate(IN GUID INT, IN Header_Id INT, IN Title VARCHAR(500), IN Module_Id INT,
  IN Is_Active BOOLEAN, IN User_Name VARCHAR(200))
BEGIN
  DECLARE savedId INT DEFAULT IFNULL(Header_Id, 0);
  IF savedId > 0 THEN
    UPDATE TAndC_Header h SET h.Title = Title, h.Module_Id = Module_Id, h.Is_Active = IFNULL(Is_Active, TRUE)
    WHERE h.GUID = GUID AND h.Header_Id = savedId;
  ELSE
    INSERT INTO TAndC_Header (GUID, Title, Module_Id, Is_Active, Created_By) VALUES (GUID, Title, Module_Id, IFNULL(Is_Active, TRUE), User_Name);
    SET savedId = LAST_INSERT_ID();
  END IF;
  SELECT h.Header_Id, h.Title, h.Module_Id, h.Is_Active FROM TAndC_Header h WHERE h.GUID = GUID AND h.Header_Id = savedId;
END $$

DROP PROCEDURE IF EXISTS SP_TAndC_Header_Get $$
CREATE PROCEDURE SP_TAndC_Header_Get(IN GUID INT, IN Header_Id INT, IN Module_Id INT)
BEGIN
  SELECT h.Header_Id, h.Title, h.Module_Id, h.Is_Active FROM TAndC_Header h
  WHERE h.GUID = GUID AND (IFNULL(Header_Id, 0) = 0 OR h.Header_Id = Header_Id)
    AND (IFNULL(Module_Id, 0) = 0 OR h.Module_Id = Module_Id) ORDER BY h.Header_Id;
END $$

DROP PROCEDURE IF EXISTS SP_TAndC_Header_Delete $$
CREATE PROCEDURE SP_TAndC_Header_Delete(IN GUID INT, IN Header_Id INT)
BEGIN
  DELETE FROM TAndC_Detail WHERE TAndC_Detail.GUID = GUID AND TAndC_Detail.Header_Id = Header_Id;
  DELETE FROM TAndC_Header WHERE TAndC_Header.GUID = GUID AND TAndC_Header.Header_Id = Header_Id;
  SELECT h.Header_Id, h.Title, h.Module_Id, h.Is_Active FROM TAndC_Header h WHERE h.GUID = GUID ORDER BY h.Header_Id;
END $$

DROP PROCEDURE IF EXISTS SP_TAndC_Detail_InsertUpdate $$
CREATE PROCEDURE SP_TAndC_Detail_InsertUpdate(IN GUID INT, IN Detail_Id INT, IN Header_Id INT, IN Sr_No INT, IN Description TEXT)
BEGIN
  IF IFNULL(Detail_Id, 0) > 0 THEN
    UPDATE TAndC_Detail d SET d.Sr_No = IFNULL(Sr_No, d.Sr_No), d.Description = Description
    WHERE d.GUID = GUID AND d.Detail_Id = Detail_Id;
  ELSE
    INSERT INTO TAndC_Detail (GUID, Header_Id, Sr_No, Description) VALUES (GUID, Header_Id, IFNULL(Sr_No, 0), Description);
  END IF;
  SELECT d.Detail_Id, d.Header_Id, d.Sr_No, d.Description FROM TAndC_Detail d
  WHERE d.GUID = GUID AND d.Header_Id = (SELECT x.Header_Id FROM TAndC_Detail x WHERE x.GUID = GUID
    AND x.Detail_Id = IF(IFNULL(Detail_Id, 0) > 0, Detail_Id, LAST_INSERT_ID()))
  ORDER BY d.Sr_No, d.Detail_Id;
END $$

DROP PROCEDURE IF EXISTS SP_TAndC_Details_Get $$
CREATE PROCEDURE SP_TAndC_Details_Get(IN GUID INT, IN Header_Id INT)
BEGIN
  SELECT d.Detail_Id, d.Header_Id, h.Title, d.Sr_No, d.Description FROM TAndC_Detail d
  JOIN TAndC_Header h ON h.Header_Id = d.Header_Id
  WHERE d.GUID = GUID AND d.Header_Id = Header_Id ORDER BY d.Sr_No, d.Detail_Id;
END $$

DROP PROCEDURE IF EXISTS SP_TAndC_Master_Save $$
CREATE PROCEDURE SP_TAndC_Master_Save(IN GUID INT, IN Ref_Type VARCHAR(50), IN Ref_Id INT, IN Header_Id INT)
BEGIN
  REPLACE INTO TAndC_Master (GUID, Ref_Type, Ref_Id, Header_Id) VALUES (GUID, Ref_Type, Ref_Id, Header_Id);
  SELECT m.Ref_Type, m.Ref_Id, m.Header_Id, h.Title, d.Sr_No, d.Description FROM TAndC_Master m
  JOIN TAndC_Header h ON h.Header_Id = m.Header_Id LEFT JOIN TAndC_Detail d ON d.Header_Id = m.Header_Id
  WHERE m.GUID = GUID AND m.Ref_Type = Ref_Type AND m.Ref_Id = Ref_Id ORDER BY d.Sr_No, d.Detail_Id;
END $$

DROP PROCEDURE IF EXISTS SP_SaveDisplayTheme $$
CREATE PROCEDURE SP_SaveDisplayTheme(IN GUID INT, IN Theme_Id INT, IN Theme_Name VARCHAR(100), IN Primary_Color VARCHAR(20),
  IN Secondary_Color VARCHAR(20), IN Font_Family VARCHAR(100), IN Font_Size VARCHAR(20), IN Is_Default BOOLEAN)
BEGIN
  IF IFNULL(Is_Default, FALSE) THEN
    UPDATE DisplayTheme t SET t.Is_Default = FALSE WHERE t.GUID = GUID AND t.Theme_Id <> Theme_Id;
  END IF;
  IF EXISTS (SELECT 1 FROM DisplayTheme t WHERE t.GUID = GUID AND t.Theme_Id = Theme_Id) THEN
    UPDATE DisplayTheme t SET t.Theme_Name = Theme_Name, t.Primary_Color = Primary_Color, t.Secondary_Color = Secondary_Color,
      t.Font_Family = Font_Family, t.Font_Size = Font_Size, t.Is_Default = IFNULL(Is_Default, FALSE)
    WHERE t.GUID = GUID AND t.Theme_Id = Theme_Id;
  ELSE
    INSERT INTO DisplayTheme VALUES (Theme_Id, GUID, Theme_Name, Primary_Color, Secondary_Color, Font_Family, Font_Size, IFNULL(Is_Default, FALSE));
  END IF;
END $$

DROP PROCEDURE IF EXISTS SP_GetDisplayTheme $$
CREATE PROCEDURE SP_GetDisplayTheme(IN GUID INT, IN UserId INT)
BEGIN
  SELECT t.Theme_Id, t.Theme_Name, t.Primary_Color, t.Secondary_Color, t.Font_Family, t.Font_Size, t.Is_Default
  FROM DisplayTheme t WHERE t.GUID = GUID ORDER BY t.Theme_Id;
  SELECT t.Theme_Id, t.Theme_Name, t.Primary_Color, t.Secondary_Color, t.Font_Family, t.Font_Size FROM DisplayTheme t
  LEFT JOIN DisplayThemeUser u ON u.GUID = t.GUID AND u.UserId = UserId
  WHERE t.GUID = GUID AND (t.Theme_Id = u.Theme_Id OR (u.Theme_Id IS NULL AND t.Is_Default)) LIMIT 1;
END $$

DROP PROCEDURE IF EXISTS SP_SaveDisplayThemeUser $$
CREATE PROCEDURE SP_SaveDisplayThemeUser(IN GUID INT, IN UserId INT, IN Theme_Id INT)
BEGIN
  IF EXISTS (SELECT 1 FROM DisplayThemeUser u WHERE u.GUID = GUID AND u.UserId = UserId) THEN
    UPDATE DisplayThemeUser u SET u.Theme_Id = Theme_Id WHERE u.GUID = GUID AND u.UserId = UserId;
  ELSE
    INSERT INTO DisplayThemeUser VALUES (GUID, UserId, Theme_Id);
  END IF;
END $$

DROP PROCEDURE IF EXISTS SP_GetDisplayThemeUser $$
CREATE PROCEDURE SP_GetDisplayThemeUser(IN GUID INT, IN UserId INT)
BEGIN
  SELECT u.UserId, t.Theme_Id, t.Theme_Name, t.Primary_Color, t.Secondary_Color, t.Font_Family, t.Font_Size
  FROM DisplayThemeUser u JOIN DisplayTheme t ON t.GUID = u.GUID AND t.Theme_Id = u.Theme_Id
  WHERE u.GUID = GUID AND u.UserId = UserId;
END $$

DELIMITER ;
