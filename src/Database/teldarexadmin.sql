-- TeldarexAdmin: licence activation details (written only after the licensing server answers), documents.
-- Re-loadable: tables are created when missing, procedures dropped and created.
CREATE DATABASE IF NOT EXISTS teldarexadmin;
USE teldarexadmin;

CREATE TABLE IF NOT EXISTS License_Activation (
  License_Key VARCHAR(200) PRIMARY KEY,
  Activation_Details TEXT NOT NULL,
  Updated_On DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

DELIMITER $$

DROP PROCEDURE IF EXISTS Sp_License_Activation_InsertUpdate $$
CREATE PROCEDURE Sp_License_Activation_InsertUpdate(IN License_Key VARCHAR(200), IN Activation_Details TEXT)
BEGIN
  INSERT INTO License_Activation (License_Key, Activation_Details) VALUES (License_Key, Activation_Details)
  ON DUPLICATE KEY UPDATE Activation_Details = VALUES(Activation_Details), Updated_On = NOW();
  SELECT a.License_Key, a.Updated_On FROM License_Activation a WHERE a.License_Key = License_Key;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetLicense_ActivationDetails $$
CREATE PROCEDURE SP_Web_GetLicense_ActivationDetails(IN License_Key VARCHAR(200))
BEGIN
  SELECT a.License_Key, a.Activation_Details, a.Updated_On FROM License_Activation a WHERE a.License_Key = License_Key;
END $$

DELIMITER ;
