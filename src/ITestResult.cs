/*
 * Read-only view of one test's outcome: state, message, names, id, success, duration and stack
 * trace.
 */
using System;


#region Interface & Delegate
public interface ITestResult
{
    UnityTest.TestResultState ResultState { get; }
    string Message { get; }
    bool Executed { get; }
    string Name { get; }
    string FullName { get; }
    string Id { get; }
    bool IsSuccess { get; }
    double Duration { get; }
    string StackTrace { get; }
}
#endregion
