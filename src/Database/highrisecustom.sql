-- HighriseCustom: token transactions for the data studio.
-- Re-loadable: tables are created when missing, procedures dropped and created.
CREATE DATABASE IF NOT EXISTS highrisecustom;
USE highrisecustom;

CREATE TABLE IF NOT EXISTS TokenTransactions (
  Transaction_Id INT AUTO_INCREMENT PRIMARY KEY,
  GUID INT NOT NULL,
  Token_No VARCHAR(50) NOT NULL,
  Description VARCHAR(500),
  Amount DECIMAL(18, 2) NOT NULL DEFAULT 0,
  Transaction_Date DATETIME NOT NULL
);

DELIMITER $$

DROP PROCEDURE IF EXISTS SP_DS_GetTokenTransactions $$
CREATE PROCEDURE SP_DS_GetTokenTransactions(IN GUID INT, IN From_Date DATETIME, IN To_Date DATETIME)
BEGIN
  SELECT t.Transaction_Id, t.Token_No, t.Description, t.Amount, t.Transaction_Date FROM TokenTransactions t
  WHERE t.GUID = GUID AND (From_Date IS NULL OR t.Transaction_Date >= From_Date)
    AND (To_Date IS NULL OR t.Transaction_Date < To_Date + INTERVAL 1 DAY)
  ORDER BY t.Transaction_Date, t.Transaction_Id;
END $$

DELIMITER ;
