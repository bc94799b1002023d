-- HighriseAlerts: events and their alert configuration, triggers, WhatsApp templates, e-mail and SMS accounts
-- and templates, the alert tray, OTPs and the transaction log.
-- Re-loadable: tables are created when missing, procedures dropped and created.
CREATE DATABASE IF NOT EXISTS highrisealerts;
USE highrisealerts;

-- The standard events of each module, copied for a GUID by SP_WEB_Init_Events
CREATE TABLE IF NOT EXISTS StandardEvents (
  Event_Code VARCHAR(50) PRIMARY KEY,
  Module_Id INT NOT NULL,
  Event_Name VARCHAR(200) NOT NULL,
  Entity_Name VARCHAR(200) NOT NULL
);
INSERT IGNORE INTO StandardEvents VALUES
  ('IND_CREATE', 1, 'Indent Created', 'Indent'), ('IND_APPROVE', 1, 'Indent Approved', 'Indent'),
  ('PO_CREATE', 2, 'Purchase Order Created', 'Purchase Order'), ('PO_APPROVE', 2, 'Purchase Order Approved', 'Purchase Order'),
  ('GRN_CREATE', 3, 'Goods Receipt Created', 'Goods Receipt'), ('BILL_CREATE', 4, 'Bill Created', 'Bill'),
  ('SO_CREATE', 7, 'Sales Order Created', 'Sales Order'), ('SO_APPROVE', 7, 'Sales Order Approved', 'Sales Order');

CREATE TABLE IF NOT EXISTS Events (
  Event_Id INT AUTO_INCREMENT PRIMARY KEY,
  GUID INT NOT NULL,
  Module_Id INT NOT NULL,
  Event_Code VARCHAR(50) NOT NULL,
  Event_Name VARCHAR(200) NOT NULL,
  Entity_Name VARCHAR(200) NOT NULL,
  Is_Active BOOLEAN NOT NULL DEFAULT TRUE,
  UNIQUE (GUID, Event_Code)
);

CREATE TABLE IF NOT EXISTS EventConfig (
  Config_Id INT AUTO_INCREMENT PRIMARY KEY,
  GUID INT NOT NULL,
  Event_Id INT NOT NULL,
  Module_Id INT,
  Company_Id INT NOT NULL DEFAULT 0,
  Project_Id INT NOT NULL DEFAULT 0,
  Template_Id INT,
  Recipients VARCHAR(1000),
  Is_Email BOOLEAN NOT NULL DEFAULT FALSE,
  Is_SMS BOOLEAN NOT NULL DEFAULT FALSE,
  Is_WhatsApp BOOLEAN NOT NULL DEFAULT FALSE,
  Is_Active BOOLEAN NOT NULL DEFAULT TRUE,
  Created_By VARCHAR(200),
  Updated_On DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS Frequencies (
  Frequency_Id INT PRIMARY KEY,
  Frequency_Name VARCHAR(100) NOT NULL
);
INSERT IGNORE INTO Frequencies VALUES (1, 'Once'), (2, 'Daily'), (3, 'Weekly'), (4, 'Monthly');

CREATE TABLE IF NOT EXISTS Triggers (
  Trigger_Id INT AUTO_INCREMENT PRIMARY KEY,
  GUID INT NOT NULL,
  Event_Id INT NOT NULL,
  Frequency_Id INT NOT NULL,
  Schedule_Time VARCHAR(20),
  Start_Date DATE,
  Recipients VARCHAR(1000),
  Is_Active BOOLEAN NOT NULL DEFAULT TRUE
);

CREATE TABLE IF NOT EXISTS WATemplateTypes (
  Template_Type_Id INT PRIMARY KEY,
  Template_Type VARCHAR(100) NOT NULL
);
INSERT IGNORE INTO WATemplateTypes VALUES (1, 'Text'), (2, 'Media'), (3, 'Document');

CREATE TABLE IF NOT EXISTS WhatsappAccounts (
  Account_Id INT NOT NULL,
  GUID INT NOT NULL,
  Account_Name VARCHAR(200),
  Phone_Number VARCHAR(50),
  URL VARCHAR(500),
  PRIMARY KEY (GUID, Account_Id)
);

CREATE TABLE IF NOT EXISTS WATemplates (
  Template_Id INT NOT NULL,
  GUID INT NOT NULL,
  Template_Type_Id INT NOT NULL,
  Template_Name VARCHAR(200) NOT NULL,
  Template_Text TEXT,
  PRIMARY KEY (GUID, Template_Id)
);

CREATE TABLE IF NOT EXISTS WATemplateParameterDefs (
  GUID INT NOT NULL,
  Template_Id INT NOT NULL,
  Parameter_No INT NOT NULL,
  Parameter_Name VARCHAR(200) NOT NULL,
  PRIMARY KEY (GUID, Template_Id, Parameter_No)
);

CREATE TABLE IF NOT EXISTS WATemplateParameters (
  GUID INT NOT NULL,
  Event_Id INT NOT NULL,
  Template_Id INT NOT NULL,
  Parameter_No INT NOT NULL,
  Parameter_Value VARCHAR(500),
  PRIMARY KEY (GUID, Event_Id, Template_Id, Parameter_No)
);

CREATE TABLE IF NOT EXISTS EmailTemplates (
  Template_Id INT NOT NULL,
  GUID INT NOT NULL,
  Event_Id INT NOT NULL,
  Template_Name VARCHAR(200) NOT NULL,
  Subject VARCHAR(500),
  Body TEXT,
  PRIMARY KEY (GUID, Template_Id)
);

CREATE TABLE IF NOT EXISTS EmailAccounts (
  Account_Id INT NOT NULL,
  GUID INT NOT NULL,
  Email_Id VARCHAR(200) NOT NULL,
  Password VARCHAR(200),
  Server_Name VARCHAR(200),
  Server_Port INT NOT NULL DEFAULT 25,
  SSL_Enable BOOLEAN NOT NULL DEFAULT FALSE,
  DefaultCredinatial BOOLEAN NOT NULL DEFAULT FALSE,
  Delivery_Method VARCHAR(50) NOT NULL DEFAULT 'Network',
  Pickup_Directory VARCHAR(500),
  PRIMARY KEY (GUID, Account_Id)
);

-- SMS (Type 2) and other gateway accounts; Parameters is a query-string template (#to, #message, #templateid, #GUID)
CREATE TABLE IF NOT EXISTS Accounts (
  Account_Id INT NOT NULL,
  GUID INT NOT NULL,
  Type INT NOT NULL,
  Account_Name VARCHAR(200),
  URL VARCHAR(500),
  User_Name VARCHAR(200),
  Password VARCHAR(200),
  Parameters VARCHAR(1000),
  PRIMARY KEY (GUID, Account_Id)
);

CREATE TABLE IF NOT EXISTS AlertTray (
  Tray_Id INT AUTO_INCREMENT PRIMARY KEY,
  GUID INT NOT NULL,
  User_Id INT NOT NULL,
  Event_Id INT NOT NULL DEFAULT 0,
  Ref_Id VARCHAR(100),
  Subject VARCHAR(500),
  Message TEXT,
  Is_Read BOOLEAN NOT NULL DEFAULT FALSE,
  Created_On DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS OTP (
  OTP_Id INT AUTO_INCREMENT PRIMARY KEY,
  GUID INT NOT NULL,
  User_Id INT NOT NULL,
  OTP VARCHAR(20) NOT NULL,
  Created_On DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP,
  Expires_On DATETIME NOT NULL
);

CREATE TABLE IF NOT EXISTS Event_Transaction_Log (
  Transaction_Id INT AUTO_INCREMENT PRIMARY KEY,
  GUID INT,
  Schedule_Date DATETIME,
  Event_Id INT,
  Template_Id INT,
  Subject VARCHAR(500),
  Message TEXT,
  Alert_Type INT,
  Alert_From VARCHAR(200),
  Alert_To VARCHAR(1000),
  Alert_CC VARCHAR(1000),
  Alert_BCC VARCHAR(1000),
  User_Name VARCHAR(200),
  Ref_Id1 VARCHAR(100),
  Ref_Id2 VARCHAR(100),
  AttacheFileName TEXT,
  TrayId INT,
  Status INT,
  Remark VARCHAR(1000),
  Created_On DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER $$

-- ---------- events and their configuration ----------

DROP PROCEDURE IF EXISTS SP_WEB_Init_Events $$
CREATE PROCEDURE SP_WEB_Init_Events(IN GUID INT, IN Module_Id INT)
BEGIN
  INSERT INTO Events (GUID, Module_Id, Event_Code, Event_Name, Entity_Name)
  SELECT GUID, s.Module_Id, s.Event_Code, s.Event_Name, s.Entity_Name FROM StandardEvents s
  WHERE (IFNULL(Module_Id, 0) = 0 OR s.Module_Id = Module_Id)
    AND NOT EXISTS (SELECT 1 FROM Events e WHERE e.GUID = GUID AND e.Event_Code = s.Event_Code);
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetEventList $$
CREATE PROCEDURE SP_Web_GetEventList(IN GUID INT, IN Module_Id INT)
BEGIN
  SELECT e.Event_Id, e.Module_Id, e.Event_Code, e.Event_Name, e.Entity_Name, e.Is_Active FROM Events e
  WHERE e.GUID = GUID AND (IFNULL(Module_Id, 0) = 0 OR e.Module_Id = Module_Id) ORDER BY e.Event_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetEventListFilter $$
CREATE PROCEDURE SP_Web_GetEventListFilter(IN GUID INT, IN Module_Id INT, IN Entity_Name VARCHAR(200), IN Search VARCHAR(200))
BEGIN
  SELECT e.Event_Id, e.Module_Id, e.Event_Code, e.Event_Name, e.Entity_Name, e.Is_Active FROM Events e
  WHERE e.GUID = GUID AND (IFNULL(Module_Id, 0) = 0 OR e.Module_Id = Module_Id)
    AND (IFNULL(Entity_Name, '') = '' OR e.Entity_Name = Entity_Name)
    AND (IFNULL(Search, '') = '' OR e.Event_Name LIKE CONCAT('%', Search, '%'))
  ORDER BY e.Event_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetEventEntityList $$
CREATE PROCEDURE SP_Web_GetEventEntityList(IN GUID INT, IN Module_Id INT)
BEGIN
  SELECT DISTINCT e.Module_Id, e.Entity_Name FROM Events e
  WHERE e.GUID = GUID AND (IFNULL(Module_Id, 0) = 0 OR e.Module_Id = Module_Id) ORDER BY e.Entity_Name;
END $$

DROP PROCEDURE IF EXISTS SP_Save_EventConfig_NewUI $$
CREATE PROCEDURE SP_Save_EventConfig_NewUI(IN GUID INT, IN Config_Id INT, IN Event_Id INT, IN Module_Id INT,
  IN Company_Id INT, IN Project_Id INT, IN Template_Id INT, IN Recipients VARCHAR(1000), IN Is_Email BOOLEAN,
  IN Is_SMS BOOLEAN, IN Is_WhatsApp BOOLEAN, IN Is_Active BOOLEAN, IN User_Name VARCHAR(200))
BEGIN
  DECLARE existing INT DEFAULT (SELECT c.Config_Id FROM EventConfig c WHERE c.GUID = GUID
    AND (c.Config_Id = IFNULL(Config_Id, 0) OR (IFNULL(Config_Id, 0) = 0 AND c.Event_Id = Event_Id
      AND c.Company_Id = IFNULL(Company_Id, 0) AND c.Project_Id = IFNULL(Project_Id, 0))) LIMIT 1);
  IF existing IS NULL THEN
    INSERT INTO EventConfig (GUID, Event_Id, Module_Id, Company_Id, Project_Id, Template_Id, Recipients,
      Is_Email, Is_SMS, Is_WhatsApp, Is_Active, Created_By)
    VALUES (GUID, Event_Id, Module_Id, IFNULL(Company_Id, 0), IFNULL(Project_Id, 0), Template_Id, Recipients,
      IFNULL(Is_Email, FALSE), IFNULL(Is_SMS, FALSE), IFNULL(Is_WhatsApp, FALSE), IFNULL(Is_Active, TRUE), User_Name);
  ELSE
    UPDATE EventConfig c SET c.Event_Id = IFNULL(Event_Id, c.Event_Id), c.Module_Id = IFNULL(Module_Id, c.Module_Id),
      c.Company_Id = IFNULL(Company_Id, c.Company_Id), c.Project_Id = IFNULL(Project_Id, c.Project_Id),
      c.Template_Id = Template_Id, c.Recipients = Recipients, c.Is_Email = IFNULL(Is_Email, FALSE),
      c.Is_SMS = IFNULL(Is_SMS, FALSE), c.Is_WhatsApp = IFNULL(Is_WhatsApp, FALSE),
      c.Is_Active = IFNULL(Is_Active, TRUE), c.Created_By = User_Name, c.Updated_On = NOW()
    WHERE c.Config_Id = existing;
  END IF;
END $$

DROP PROCEDURE IF EXISTS SP_Save_EventConfig $$
CREATE PROCEDURE SP_Save_EventConfig(IN GUID INT, IN Config_Id INT, IN Event_Id INT, IN Module_Id INT,
  IN Company_Id INT, IN Project_Id INT, IN Template_Id INT, IN Recipients VARCHAR(1000), IN Is_Email BOOLEAN,
  IN Is_SMS BOOLEAN, IN Is_WhatsApp BOOLEAN, IN Is_Active BOOLEAN, IN User_Name VARCHAR(200))
BEGIN
  CALL SP_Save_EventConfig_NewUI(GUID, Config_Id, Event_Id, Module_Id, Company_Id, Project_Id, Template_Id,
    Recipients, Is_Email, Is_SMS, Is_WhatsApp, Is_Active, User_Name);
END $$

DROP PROCEDURE IF EXISTS SP_Web_Config_For $$
CREATE PROCEDURE SP_Web_Config_For(IN GUID INT, IN Event_Id INT)
BEGIN
  SELECT e.Event_Id, e.Event_Name, e.Entity_Name, e.Module_Id FROM Events e WHERE e.GUID = GUID AND e.Event_Id = Event_Id;
  SELECT c.Config_Id, c.Event_Id, c.Company_Id, c.Project_Id, c.Template_Id, c.Recipients, c.Is_Email, c.Is_SMS,
         c.Is_WhatsApp, c.Is_Active FROM EventConfig c WHERE c.GUID = GUID AND c.Event_Id = Event_Id ORDER BY c.Config_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetEventConfigurationData $$
CREATE PROCEDURE SP_Web_GetEventConfigurationData(IN GUID INT, IN Event_Id INT)
BEGIN
  SELECT c.Config_Id, c.Event_Id, e.Event_Name, c.Company_Id, c.Project_Id, c.Template_Id, t.Template_Name,
         c.Recipients, c.Is_Email, c.Is_SMS, c.Is_WhatsApp, c.Is_Active
  FROM EventConfig c LEFT JOIN Events e ON e.Event_Id = c.Event_Id
  LEFT JOIN EmailTemplates t ON t.GUID = c.GUID AND t.Template_Id = c.Template_Id
  WHERE c.GUID = GUID AND (IFNULL(Event_Id, 0) = 0 OR c.Event_Id = Event_Id) ORDER BY c.Config_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetConfiguration $$
CREATE PROCEDURE SP_Web_GetConfiguration(IN GUID INT, IN Module_Id INT)
BEGIN
  SELECT c.Config_Id, c.Event_Id, e.Event_Name, c.Module_Id, c.Company_Id, c.Project_Id, c.Template_Id,
         c.Recipients, c.Is_Email, c.Is_SMS, c.Is_WhatsApp, c.Is_Active
  FROM EventConfig c LEFT JOIN Events e ON e.Event_Id = c.Event_Id
  WHERE c.GUID = GUID AND (IFNULL(Module_Id, 0) = 0 OR c.Module_Id = Module_Id) ORDER BY c.Config_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetCompanylist $$
CREATE PROCEDURE SP_Web_GetCompanylist(IN GUID INT, IN Event_Id INT)
BEGIN
  SELECT DISTINCT c.Company_Id, co.Company_Name FROM EventConfig c
  LEFT JOIN admintool.Companies co ON co.GUID = c.GUID AND co.Company_Id = c.Company_Id
  WHERE c.GUID = GUID AND (IFNULL(Event_Id, 0) = 0 OR c.Event_Id = Event_Id) ORDER BY c.Company_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetProjectListByConfiguration $$
CREATE PROCEDURE SP_Web_GetProjectListByConfiguration(IN GUID INT, IN Event_Id INT, IN Company_Id INT)
BEGIN
  SELECT DISTINCT c.Project_Id, p.Project_Name, c.Company_Id FROM EventConfig c
  LEFT JOIN admintool.Projects p ON p.GUID = c.GUID AND p.Project_Id = c.Project_Id
  WHERE c.GUID = GUID AND (IFNULL(Event_Id, 0) = 0 OR c.Event_Id = Event_Id)
    AND (IFNULL(Company_Id, 0) = 0 OR c.Company_Id = Company_Id) ORDER BY c.Project_Id;
END $$

-- ---------- triggers ----------

DROP PROCEDURE IF EXISTS SP_TR_GetFrrequencyList $$
CREATE PROCEDURE SP_TR_GetFrrequencyList(IN GUID INT)
BEGIN
  SELECT f.Frequency_Id, f.Frequency_Name FROM Frequencies f ORDER BY f.Frequency_Id;
END $$

DROP PROCEDURE IF EXISTS SP_TR_GetEventConfigList $$
CREATE PROCEDURE SP_TR_GetEventConfigList(IN GUID INT, IN Event_Id INT)
BEGIN
  SELECT t.Trigger_Id, t.Event_Id, t.Frequency_Id, f.Frequency_Name, t.Schedule_Time, t.Start_Date, t.Recipients, t.Is_Active
  FROM Triggers t LEFT JOIN Frequencies f ON f.Frequency_Id = t.Frequency_Id
  WHERE t.GUID = GUID AND (IFNULL(Event_Id, 0) = 0 OR t.Event_Id = Event_Id) ORDER BY t.Trigger_Id;
END $$

DROP PROCEDURE IF EXISTS SP_TR_EventConfig_InsertUpdate $$
CREATE PROCEDURE SP_TR_EventConfig_InsertUpdate(IN GUID INT, IN Trigger_Id INT, IN Event_Id INT, IN Frequency_Id INT,
  IN Schedule_Time VARCHAR(20), IN Start_Date DATE, IN Recipients VARCHAR(1000), IN Is_Active BOOLEAN)
BEGIN
  IF IFNULL(Trigger_Id, 0) > 0 THEN
    UPDATE Triggers t SET t.Event_Id = Event_Id, t.Frequency_Id = Frequency_Id, t.Schedule_Time = Schedule_Time,
      t.Start_Date = Start_Date, t.Recipients = Recipients, t.Is_Active = IFNULL(Is_Active, TRUE)
    WHERE t.GUID = GUID AND t.Trigger_Id = Trigger_Id;
  ELSE
    INSERT INTO Triggers (GUID, Event_Id, Frequency_Id, Schedule_Time, Start_Date, Recipients, Is_Active)
    VALUES (GUID, Event_Id, Frequency_Id, Schedule_Time, Start_Date, Recipients, IFNULL(Is_Active, TRUE));
  END IF;
END $$

DROP PROCEDURE IF EXISTS SP_TR_EventConfig_Delete $$
CREATE PROCEDURE SP_TR_EventConfig_Delete(IN GUID INT, IN Trigger_Id INT)
BEGIN
  DELETE FROM Triggers WHERE Triggers.GUID = GUID AND Triggers.Trigger_Id = Trigger_Id;
END $$

-- ---------- WhatsApp ----------

DROP PROCEDURE IF EXISTS sp_GetWATemplateTypes $$
CREATE PROCEDURE sp_GetWATemplateTypes(IN GUID INT)
BEGIN
  SELECT t.Template_Type_Id, t.Template_Type FROM WATemplateTypes t ORDER BY t.Template_Type_Id;
END $$

DROP PROCEDURE IF EXISTS SP_GetWhatsappAccounts $$
CREATE PROCEDURE SP_GetWhatsappAccounts(IN GUID INT)
BEGIN
  SELECT a.Account_Id, a.Account_Name, a.Phone_Number, a.URL FROM WhatsappAccounts a WHERE a.GUID = GUID ORDER BY a.Account_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetParameterDetailsTemplate $$
CREATE PROCEDURE SP_Web_GetParameterDetailsTemplate(IN GUID INT, IN Template_Id INT)
BEGIN
  SELECT t.Template_Id, t.Template_Name, t.Template_Text, d.Parameter_No, d.Parameter_Name
  FROM WATemplates t JOIN WATemplateParameterDefs d ON d.GUID = t.GUID AND d.Template_Id = t.Template_Id
  WHERE t.GUID = GUID AND t.Template_Id = Template_Id ORDER BY d.Parameter_No;
END $$

DROP PROCEDURE IF EXISTS SP_WATemplateParameters_InsertUpdate $$
CREATE PROCEDURE SP_WATemplateParameters_InsertUpdate(IN GUID INT, IN Event_Id INT, IN Template_Id INT,
  IN Parameter_No INT, IN Parameter_Value VARCHAR(500))
BEGIN
  INSERT INTO WATemplateParameters (GUID, Event_Id, Template_Id, Parameter_No, Parameter_Value)
  VALUES (GUID, Event_Id, Template_Id, Parameter_No, Parameter_Value)
  ON DUPLICATE KEY UPDATE Parameter_Value = VALUES(Parameter_Value);
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetWTParameters $$
CREATE PROCEDURE SP_Web_GetWTParameters(IN GUID INT, IN Event_Id INT, IN Template_Id INT)
BEGIN
  SELECT p.Event_Id, p.Template_Id, p.Parameter_No, d.Parameter_Name, p.Parameter_Value
  FROM WATemplateParameters p LEFT JOIN WATemplateParameterDefs d ON d.GUID = p.GUID
    AND d.Template_Id = p.Template_Id AND d.Parameter_No = p.Parameter_No
  WHERE p.GUID = GUID AND p.Event_Id = Event_Id AND (IFNULL(Template_Id, 0) = 0 OR p.Template_Id = Template_Id)
  ORDER BY p.Template_Id, p.Parameter_No;
END $$

-- ---------- e-mail and SMS accounts, templates ----------

DROP PROCEDURE IF EXISTS SP_Web_GetSiteDPREmailTemplate $$
CREATE PROCEDURE SP_Web_GetSiteDPREmailTemplate(IN GUID INT, IN Event_Id INT)
BEGIN
  SELECT t.Template_Id, t.Template_Name, t.Event_Id FROM EmailTemplates t
  WHERE t.GUID = GUID AND t.Event_Id = Event_Id ORDER BY t.Template_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetTemplateDetails $$
CREATE PROCEDURE SP_Web_GetTemplateDetails(IN GUID INT, IN Template_Id INT)
BEGIN
  SELECT t.Template_Id, t.Template_Name, t.Event_Id, t.Subject, t.Body FROM EmailTemplates t
  WHERE t.GUID = GUID AND t.Template_Id = Template_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetEmailAccounts $$
CREATE PROCEDURE SP_Web_GetEmailAccounts(IN GUID INT)
BEGIN
  SELECT a.Account_Id, a.Email_Id, a.Password, a.Server_Name, a.Server_Port, a.SSL_Enable, a.DefaultCredinatial,
         a.Delivery_Method, a.Pickup_Directory
  FROM EmailAccounts a WHERE a.GUID = GUID ORDER BY a.Account_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetAccountList $$
CREATE PROCEDURE SP_Web_GetAccountList(IN GUID INT, IN Type INT)
BEGIN
  SELECT a.Account_Id, a.Account_Name, a.Type, a.URL, a.User_Name, a.Password, a.Parameters FROM Accounts a
  WHERE a.GUID = GUID AND (IFNULL(Type, 0) = 0 OR a.Type = Type) ORDER BY a.Account_Id;
END $$

-- ---------- alert tray, OTP, audience and transaction log ----------

DROP PROCEDURE IF EXISTS SP_web_AlertTray_Insert $$
CREATE PROCEDURE SP_web_AlertTray_Insert(IN GUID INT, IN User_Id INT, IN Event_Id INT, IN Ref_Id VARCHAR(100),
  IN Subject VARCHAR(500), IN Message TEXT)
BEGIN
  INSERT INTO AlertTray (GUID, User_Id, Event_Id, Ref_Id, Subject, Message)
  VALUES (GUID, User_Id, IFNULL(Event_Id, 0), Ref_Id, Subject, Message);
  SELECT a.Tray_Id, a.User_Id, a.Event_Id, a.Ref_Id, a.Subject, a.Message, a.Is_Read, a.Created_On FROM AlertTray a
  WHERE a.Tray_Id = LAST_INSERT_ID();
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetAlertTray $$
CREATE PROCEDURE SP_Web_GetAlertTray(IN GUID INT, IN User_Id INT)
BEGIN
  SELECT a.Tray_Id, a.Event_Id, a.Ref_Id, a.Subject, a.Message, a.Is_Read, a.Created_On FROM AlertTray a
  WHERE a.GUID = GUID AND a.User_Id = User_Id ORDER BY a.Is_Read, a.Created_On DESC, a.Tray_Id DESC;
  SELECT COUNT(*) AS Unread_Count FROM AlertTray a WHERE a.GUID = GUID AND a.User_Id = User_Id AND NOT a.Is_Read;
END $$

DROP PROCEDURE IF EXISTS SP_Web_MarkRead_Notification $$
CREATE PROCEDURE SP_Web_MarkRead_Notification(IN GUID INT, IN Tray_Id INT)
BEGIN
  UPDATE AlertTray a SET a.Is_Read = TRUE WHERE a.GUID = GUID AND a.Tray_Id = Tray_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_AllMarkRead_Notification $$
CREATE PROCEDURE SP_Web_AllMarkRead_Notification(IN GUID INT, IN User_Id INT)
BEGIN
  UPDATE AlertTray a SET a.Is_Read = TRUE WHERE a.GUID = GUID AND a.User_Id = User_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_Tray_Delete $$
CREATE PROCEDURE SP_Web_Tray_Delete(IN GUID INT, IN Tray_Id INT)
BEGIN
  DELETE FROM AlertTray WHERE AlertTray.GUID = GUID AND AlertTray.Tray_Id = Tray_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_VerifyAlertSend $$
CREATE PROCEDURE SP_Web_VerifyAlertSend(IN GUID INT, IN Ref_Id1 VARCHAR(100), IN Ref_Id2 VARCHAR(100), IN Alert_Type INT)
BEGIN
  SELECT CAST(EXISTS (SELECT 1 FROM Event_Transaction_Log l WHERE l.GUID = GUID AND l.Ref_Id1 = Ref_Id1
    AND (IFNULL(Ref_Id2, '') = '' OR l.Ref_Id2 = Ref_Id2) AND (IFNULL(Alert_Type, 0) = 0 OR l.Alert_Type = Alert_Type)
    AND l.Status = 1) AS SIGNED) AS Status;
END $$

DROP PROCEDURE IF EXISTS SP_OTP_Validate $$
CREATE PROCEDURE SP_OTP_Validate(IN GUID INT, IN User_Id INT, IN OTP VARCHAR(20))
BEGIN
  DECLARE expires DATETIME DEFAULT (SELECT o.Expires_On FROM OTP o WHERE o.GUID = GUID AND o.User_Id = User_Id
    AND o.OTP = OTP ORDER BY o.OTP_Id DESC LIMIT 1);
  SELECT CASE WHEN expires IS NULL THEN 0 WHEN expires < NOW() THEN 2 ELSE 1 END AS Status,
         CASE WHEN expires IS NULL THEN 'Invalid OTP' WHEN expires < NOW() THEN 'OTP expired' ELSE 'OTP verified' END AS Message;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetAudiunceMasterData $$
CREATE PROCEDURE SP_Web_GetAudiunceMasterData(IN GUID INT)
BEGIN
  SELECT r.RoleId, r.RoleName FROM admintool.Roles r WHERE r.GUID = GUID ORDER BY r.RoleName;
  SELECT u.UserId, u.UserName, u.Email, u.RoleId FROM admintool.Users u WHERE u.GUID = GUID ORDER BY u.UserName;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetAudiunce $$
CREATE PROCEDURE SP_Web_GetAudiunce(IN GUID INT, IN Event_Id INT)
BEGIN
  SELECT DISTINCT r.RoleId, r.RoleName FROM EventConfig c
  JOIN admintool.Roles r ON r.GUID = c.GUID AND FIND_IN_SET(r.RoleId, c.Recipients)
  WHERE c.GUID = GUID AND c.Event_Id = Event_Id ORDER BY r.RoleName;
  SELECT DISTINCT u.UserId, u.UserName, u.Email FROM EventConfig c
  JOIN admintool.Users u ON u.GUID = c.GUID AND FIND_IN_SET(u.RoleId, c.Recipients)
  WHERE c.GUID = GUID AND c.Event_Id = Event_Id ORDER BY u.UserName;
END $$

DROP PROCEDURE IF EXISTS SP_web_GetTransactionAlert $$
CREATE PROCEDURE SP_web_GetTransactionAlert(IN GUID INT, IN Alert_Type INT, IN From_Date DATETIME, IN To_Date DATETIME)
BEGIN
  SELECT l.Transaction_Id, l.Alert_Type, l.Subject, l.Alert_To, l.Status, l.Remark, l.Created_On FROM Event_Transaction_Log l
  WHERE l.GUID = GUID AND (IFNULL(Alert_Type, 0) = 0 OR l.Alert_Type = Alert_Type)
    AND (From_Date IS NULL OR l.Created_On >= From_Date) AND (To_Date IS NULL OR l.Created_On < To_Date + INTERVAL 1 DAY)
  ORDER BY l.Transaction_Id DESC;
END $$

DROP PROCEDURE IF EXISTS SP_web_GetTransactionAlertDetails $$
CREATE PROCEDURE SP_web_GetTransactionAlertDetails(IN GUID INT, IN Transaction_Id INT)
BEGIN
  SELECT l.* FROM Event_Transaction_Log l WHERE l.GUID = GUID AND l.Transaction_Id = Transaction_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GeAlert_Log $$
CREATE PROCEDURE SP_Web_GeAlert_Log(IN GUID INT, IN From_Date DATETIME, IN To_Date DATETIME)
BEGIN
  SELECT l.Transaction_Id, l.Alert_Type, l.Alert_From, l.Alert_To, l.Subject, l.Message, l.User_Name, l.Ref_Id1,
         l.Ref_Id2, l.Status, l.Remark, l.Created_On
  FROM Event_Transaction_Log l
  WHERE l.GUID = GUID AND (From_Date IS NULL OR l.Created_On >= From_Date)
    AND (To_Date IS NULL OR l.Created_On < To_Date + INTERVAL 1 DAY)
  ORDER BY l.Transaction_Id DESC;
END $$

DELIMITER ;
