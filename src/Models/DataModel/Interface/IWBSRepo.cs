/*
 * Declares four dictionary-driven queries over WBS tasks, requirements and task search, each
 * returning a DataTable.
 */
using System.Collections.Generic;
using System.Data;
using HighriseAPI.Models.Entity;

namespace HighriseAPI.Models.DataModel.Interface
{
    public interface IWBSRepo
    {
         DataTable GetTaskListFromTaskTb(Dictionary<string, dynamic> objData);
         DataTable GetRequirementForTaskAndLibrary(Dictionary<string, dynamic> objData);
         DataTable TaskSearchTree(Dictionary<string, dynamic> objData);
         DataTable GetWBSTaskList_Search(Dictionary<string, dynamic> objData);
    }
}
