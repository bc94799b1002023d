-- HighriseEngineering: item specifications and WBS tasks with their requirements.
-- Re-loadable: tables are created when missing, procedures dropped and created.
CREATE DATABASE IF NOT EXISTS highriseengineering;
USE highriseengineering;

CREATE TABLE IF NOT EXISTS ItemSpecifications (
  Spec_Id INT AUTO_INCREMENT PRIMARY KEY,
  GUID INT NOT NULL,
  Item_Id INT NOT NULL,
  Spec_Name VARCHAR(200) NOT NULL,
  Spec_Value VARCHAR(500),
  Unit VARCHAR(50)
);

CREATE TABLE IF NOT EXISTS WBSTasks (
  Task_Id INT NOT NULL,
  GUID INT NOT NULL,
  Project_Id INT NOT NULL,
  Parent_Task_Id INT NOT NULL DEFAULT 0,
  Task_Code VARCHAR(50) NOT NULL,
  Task_Name VARCHAR(500) NOT NULL,
  Start_Date DATE,
  End_Date DATE,
  PRIMARY KEY (GUID, Task_Id)
);

-- Task_Id 0: a requirement of the library, offered for every task
CREATE TABLE IF NOT EXISTS WBSRequirements (
  Requirement_Id INT AUTO_INCREMENT PRIMARY KEY,
  GUID INT NOT NULL,
  Task_Id INT NOT NULL DEFAULT 0,
  Requirement_Name VARCHAR(500) NOT NULL,
  Quantity DECIMAL(18, 3),
  Unit VARCHAR(50)
);

DELIMITER $$

DROP PROCEDURE IF EXISTS SP_Get_ItemSpecification $$
CREATE PROCEDURE SP_Get_ItemSpecification(IN GUID INT, IN Item_Id INT)
BEGIN
  SELECT s.Spec_Id, s.Item_Id, s.Spec_Name, s.Spec_Value, s.Unit FROM ItemSpecifications s
  WHERE s.GUID = GUID AND s.Item_Id = Item_Id ORDER BY s.Spec_Id;
END $$

DROP PROCEDURE IF EXISTS SP_GetTaskListFromTaskTb $$
CREATE PROCEDURE SP_GetTaskListFromTaskTb(IN GUID INT, IN Project_Id INT)
BEGIN
  SELECT t.Task_Id, t.Parent_Task_Id, t.Task_Code, t.Task_Name, t.Start_Date, t.End_Date FROM WBSTasks t
  WHERE t.GUID = GUID AND t.Project_Id = Project_Id ORDER BY t.Task_Code;
END $$

DROP PROCEDURE IF EXISTS SP_GetRequirementForTaskAndLibrary $$
CREATE PROCEDURE SP_GetRequirementForTaskAndLibrary(IN GUID INT, IN Task_Id INT)
BEGIN
  SELECT r.Requirement_Id, r.Task_Id, r.Requirement_Name, r.Quantity, r.Unit, r.Task_Id = 0 AS Is_Library
  FROM WBSRequirements r WHERE r.GUID = GUID AND (r.Task_Id = Task_Id OR r.Task_Id = 0)
  ORDER BY r.Task_Id DESC, r.Requirement_Id;
END $$

DROP PROCEDURE IF EXISTS SP_TaskSearchTree $$
CREATE PROCEDURE SP_TaskSearchTree(IN GUID INT, IN Project_Id INT, IN Search VARCHAR(200))
BEGIN
  WITH RECURSIVE tree AS (
    SELECT t.Task_Id, t.Parent_Task_Id FROM WBSTasks t
    WHERE t.GUID = GUID AND t.Project_Id = Project_Id
      AND (t.Task_Name LIKE CONCAT('%', IFNULL(Search, ''), '%') OR t.Task_Code LIKE CONCAT('%', IFNULL(Search, ''), '%'))
    UNION
    SELECT p.Task_Id, p.Parent_Task_Id FROM WBSTasks p JOIN tree ON p.Task_Id = tree.Parent_Task_Id
    WHERE p.GUID = GUID AND p.Project_Id = Project_Id
  )
  SELECT t.Task_Id, t.Parent_Task_Id, t.Task_Code, t.Task_Name, t.Start_Date, t.End_Date FROM WBSTasks t
  WHERE t.GUID = GUID AND t.Task_Id IN (SELECT Task_Id FROM tree) ORDER BY t.Task_Code;
END $$

DROP PROCEDURE IF EXISTS SP_GetWBSTaskList_Search $$
CREATE PROCEDURE SP_GetWBSTaskList_Search(IN GUID INT, IN Project_Id INT, IN Search VARCHAR(200))
BEGIN
  SELECT t.Task_Id, t.Parent_Task_Id, t.Task_Code, t.Task_Name, t.Start_Date, t.End_Date FROM WBSTasks t
  WHERE t.GUID = GUID AND t.Project_Id = Project_Id
    AND (t.Task_Name LIKE CONCAT('%', IFNULL(Search, ''), '%') OR t.Task_Code LIKE CONCAT('%', IFNULL(Search, ''), '%'))
  ORDER BY t.Task_Code;
END $$

DELIMITER ;
