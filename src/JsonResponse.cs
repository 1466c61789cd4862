/*
 * Holds the outcome of a service call: Execute deserializes the reply's JSON into it through these
 * public setters, filling a success flag, a message and a return flag.
 */
using SelfServiceModel;
using System.Diagnostics.CodeAnalysis;
using System.Web;

public class JsonResponse
{
    #region Private Fields

    private bool m_Success;
    private string m_Message;
    private string m_ReturnFlag;

    #endregion Private Fields

    #region Public Properties
    public bool Success
    {
        get
        {
            return m_Success;
        }

        set
        {
            m_Success = value;
        }
    }
    public string Message
    {
        get
        {
            return m_Message;
        }

        set
        {
            m_Message = value;
        }
    }
    /// <summary>
    /// Left null when the reply omits the field, as is Message; a missing Success stays false.
    /// </summary>
    public string ReturnFlag
    {
        get
        {
            return m_ReturnFlag;
        }

        set
        {
            m_ReturnFlag = value;
        }
    }

    #endregion Public Properties

}
