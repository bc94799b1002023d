-- TeldarexAdmin: licence activation details (written only after the licensing server answers), documents.
-- Re-loadable: tables are created when missing, procedures dropped and created.
CREATE DATABASE IF NOT EXISTS teldarexadmin;
USE teldarexadmin;

CREATE TABLE IF NOT EXISTS License_Activation (
  License_Key VARCHAR(200) PRIMARY KEY,
  Activation_Details TEXT NOT NULL,
  Updated_On DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
);

CREATE TABLE IF NOT EXISTS StandardDocumentTypes (
  DocType_Id INT PRIMARY KEY,
  DocType_Name VARCHAR(200) NOT NULL
);
INSERT IGNORE INTO StandardDocumentTypes VALUES (1, 'Purchase Order'), (2, 'Invoice'), (3, 'Drawing'), (4, 'Contract');

CREATE TABLE IF NOT EXISTS DocumentTypes (
  DocType_Id INT NOT NULL,
  GUID INT NOT NULL,
  DocType_Name VARCHAR(200) NOT NULL,
  Default_Location VARCHAR(500),
  MaxFileSize INT NOT NULL DEFAULT 0,
  Is_Active BOOLEAN NOT NULL DEFAULT TRUE,
  PRIMARY KEY (GUID, DocType_Id)
);

CREATE TABLE IF NOT EXISTS DocumentSubTypes (
  DocSubType_Id INT AUTO_INCREMENT PRIMARY KEY,
  GUID INT NOT NULL,
  DocType_Id INT NOT NULL,
  DocSubType_Name VARCHAR(200) NOT NULL
);

CREATE TABLE IF NOT EXISTS Documents (
  Document_Id INT AUTO_INCREMENT PRIMARY KEY,
  GUID INT NOT NULL,
  Entity_Type INT NOT NULL,
  Entity_Id INT NOT NULL,
  Remark VARCHAR(1000),
  Original_File_Name VARCHAR(500),
  Uploaded_File_Name VARCHAR(500),
  Uploaded_By VARCHAR(200),
  Status INT NOT NULL DEFAULT 0,
  Document_Type VARCHAR(200),
  Comp_Name VARCHAR(200),
  Upload_Status_id INT NOT NULL DEFAULT 0,
  Upload_Status VARCHAR(1000),
  DocSubType_Id INT NOT NULL DEFAULT 0,
  Uploaded_On DATETIME NOT NULL DEFAULT CURRENT_TIMESTAMP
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

DROP PROCEDURE IF EXISTS SP_Init_DocumentTypes $$
CREATE PROCEDURE SP_Init_DocumentTypes(IN GUID INT)
BEGIN
  INSERT INTO DocumentTypes (DocType_Id, GUID, DocType_Name)
  SELECT s.DocType_Id, GUID, s.DocType_Name FROM StandardDocumentTypes s
  WHERE NOT EXISTS (SELECT 1 FROM DocumentTypes d WHERE d.GUID = GUID AND d.DocType_Id = s.DocType_Id);
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetDocumentPathList $$
CREATE PROCEDURE SP_Web_GetDocumentPathList(IN GUID INT)
BEGIN
  SELECT d.DocType_Id, d.DocType_Name, d.Default_Location, d.MaxFileSize, d.Is_Active FROM DocumentTypes d
  WHERE d.GUID = GUID ORDER BY d.DocType_Id;
END $$

DROP PROCEDURE IF EXISTS SP_GetDocumentPath $$
CREATE PROCEDURE SP_GetDocumentPath(IN GUID INT, IN DocType_Id INT, IN File_Name VARCHAR(500))
BEGIN
  SELECT d.DocType_Id, d.DocType_Name, d.Default_Location, d.MaxFileSize FROM DocumentTypes d
  WHERE d.GUID = GUID AND d.DocType_Id = DocType_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_Doc_Sub_Types_InsertUpdate $$
CREATE PROCEDURE SP_Web_Doc_Sub_Types_InsertUpdate(IN GUID INT, IN DocSubType_Id INT, IN DocType_Id INT, IN DocSubType_Name VARCHAR(200))
BEGIN
  IF IFNULL(DocSubType_Id, 0) > 0 THEN
    UPDATE DocumentSubTypes s SET s.DocType_Id = DocType_Id, s.DocSubType_Name = DocSubType_Name
    WHERE s.GUID = GUID AND s.DocSubType_Id = DocSubType_Id;
  ELSE
    INSERT INTO DocumentSubTypes (GUID, DocType_Id, DocSubType_Name) VALUES (GUID, DocType_Id, DocSubType_Name);
  END IF;
END $$

DROP PROCEDURE IF EXISTS SP_Web_Doc_Sub_Types_Delete $$
CREATE PROCEDURE SP_Web_Doc_Sub_Types_Delete(IN GUID INT, IN DocSubType_Id INT)
BEGIN
  DELETE FROM DocumentSubTypes WHERE DocumentSubTypes.GUID = GUID AND DocumentSubTypes.DocSubType_Id = DocSubType_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_SubDocumentTypeList $$
CREATE PROCEDURE SP_Web_SubDocumentTypeList(IN GUID INT, IN DocType_Id INT)
BEGIN
  SELECT s.DocSubType_Id, s.DocType_Id, s.DocSubType_Name FROM DocumentSubTypes s
  WHERE s.GUID = GUID AND (IFNULL(DocType_Id, 0) = 0 OR s.DocType_Id = DocType_Id) ORDER BY s.DocSubType_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_BulkDocUpload_Save $$
CREATE PROCEDURE SP_Web_BulkDocUpload_Save(IN Typ_BulkDocUpload LONGTEXT)
BEGIN
  DECLARE firstId INT;
  INSERT INTO Documents (GUID, Entity_Type, Entity_Id, Remark, Original_File_Name, Uploaded_File_Name, Uploaded_By,
    Status, Document_Type, Comp_Name, Upload_Status_id, Upload_Status, DocSubType_Id)
  SELECT t.GUID, t.Entity_Type, t.Entity_Id, t.Remark, t.Original_File_Name, t.Uploaded_File_Name, t.Uploaded_By,
    t.Status, t.Document_Type, t.Comp_Name, t.Upload_Status_id, t.Upload_Status, t.DocSubType_Id
  FROM JSON_TABLE(IFNULL(Typ_BulkDocUpload, '[]'), '$[*]' COLUMNS (Sr_No INT PATH '$[0]', Entity_Type INT PATH '$[1]',
    Entity_Id INT PATH '$[2]', Remark VARCHAR(1000) PATH '$[3]', Original_File_Name VARCHAR(500) PATH '$[4]',
    Uploaded_File_Name VARCHAR(500) PATH '$[5]', Uploaded_By VARCHAR(200) PATH '$[6]', Status INT PATH '$[7]',
    Document_Type VARCHAR(200) PATH '$[8]', Comp_Name VARCHAR(200) PATH '$[9]', GUID INT PATH '$[10]',
    Upload_Status_id INT PATH '$[11]', Upload_Status VARCHAR(1000) PATH '$[12]', DocSubType_Id INT PATH '$[13]')) t;
  SET firstId = LAST_INSERT_ID();
  SELECT d.Document_Id, d.Entity_Type, d.Entity_Id, d.Original_File_Name, d.Uploaded_File_Name, d.Upload_Status_id, d.Upload_Status
  FROM Documents d WHERE d.Document_Id >= firstId AND d.Document_Id < firstId + JSON_LENGTH(IFNULL(Typ_BulkDocUpload, '[]'))
  ORDER BY d.Document_Id;
END $$

DROP PROCEDURE IF EXISTS SP_Web_GetDocumentDetails $$
CREATE PROCEDURE SP_Web_GetDocumentDetails(IN GUID INT, IN Entity_Type INT, IN Entity_Id INT)
BEGIN
  SELECT d.Document_Id, d.Entity_Type, d.Entity_Id, d.Remark, d.Original_File_Name, d.Uploaded_File_Name, d.Uploaded_By,
         d.Document_Type, d.Comp_Name, d.DocSubType_Id, s.DocSubType_Name, d.Upload_Status, d.Uploaded_On
  FROM Documents d LEFT JOIN DocumentSubTypes s ON s.DocSubType_Id = d.DocSubType_Id
  WHERE d.GUID = GUID AND d.Entity_Type = Entity_Type AND d.Entity_Id = Entity_Id AND d.Upload_Status_id = 0
  ORDER BY d.Document_Id;
END $$

DROP PROCEDURE IF EXISTS Sp_web_DocumentDelete $$
CREATE PROCEDURE Sp_web_DocumentDelete(IN GUID INT, IN Document_Id INT)
BEGIN
  DELETE FROM Documents WHERE Documents.GUID = GUID AND Documents.Document_Id = Document_Id;
END $$

DELIMITER ;
