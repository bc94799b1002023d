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

DELIMITER ;
