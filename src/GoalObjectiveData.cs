/*
 * Plain holder of goal cube types and counts; nothing here keeps the counts consistent.
 */
using System.Collections.Generic;

public class GoalObjectiveData
{
    public GoalObjectiveData()
    {

    }
    
    public List<CubeType> ObjectiveType{get; set;}
    public int TargetNumber{ get; set; }
    public int CurrentNumber{ get; set; }
    public int RemainTarget{ get; set; }
}
