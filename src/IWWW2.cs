/*
 * Contract for one HTTP request. Execute takes an optional callback receiving an IWWW2, and the
 * properties expose URL, method, status, headers, body text and error.
 */
using System;
using UnityEngine;


public interface IWWW2
{
    System.Collections.Generic.Dictionary<string, string> Headers { get; }
    string Text { get; }
    bool IsDone { get; }
    string Error { get; }
    int XErrorCode { get; }
    string HTTPMethod { get; }
    string Url { get; }
    string ContentType { get; }
    System.Net.HttpStatusCode StatusCode { get; }
    void Execute(System.Action<IWWW2> callback=null);
}
