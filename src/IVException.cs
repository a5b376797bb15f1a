using System;
using VELSALIO.Model;

/// <summary>
/// An error to show in the error popup: what failed, the server's error type and the cause.
/// </summary>
public class IVException : Exception
{
    #region Public Methods
    public IVException(ErrorType errorType, IVErrorWork errorWork, Exception innerException)
        : base(MakeMessage(errorType, errorWork, innerException), innerException)
    {
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// e.g. "SpendCredit failed (PaymentRequired): payment required".
    /// </summary>
    private static string MakeMessage(ErrorType errorType, IVErrorWork errorWork, Exception innerException)
    {
        string message = $"{errorWork} failed ({errorType})";
        return innerException == null ? message + "." : $"{message}: {innerException.Message}";
    }
    #endregion
}
