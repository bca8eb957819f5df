/*
 * Carries an error code and message for a failed ad load; both default to empty strings and cannot
 * be changed after construction.
 */
using System;

public class LoadErrorEventArgs : EventArgs
{
    public LoadErrorEventArgs(string ErrorCode = "", string ErrorMessage = "")
    {
        this.ErrorCode = ErrorCode;
        this.ErrorMessage = ErrorMessage;
    }

    public string ErrorCode { get; private set; }
    public string ErrorMessage { get; private set; }
}
