/*
 * Splits a connection string such as "Database=roads.gdb" into name/value pairs, cutting at each
 * ';' and then at the first '=' of each piece. Each pair is wrapped in a ConnParameter with
 * leading and trailing NUL characters removed. Parse returns an enumerator over the collected
 * pairs.
 */
using System;
using System.Collections;

/// <summary>
/// This class represents a param, value pair from the connection string
/// </summary>
class ConnParameter
{
    public string m_pParam;
    public string m_pValue;

    public ConnParameter(string pParam, string pValue)
    {
        m_pParam = pParam.TrimEnd('\0');
        m_pParam = m_pParam.TrimStart('\0');
        m_pValue = pValue.TrimEnd('\0');
        m_pValue = m_pValue.TrimStart('\0');
    }
}

/// <summary>
/// This class reads a connection string and parses the parameter value pairs from it
/// </summary>
class ConnectionParser
{
    ArrayList m_pParamList;
    string m_pConnString;

    public ConnectionParser(string pConnString)
    {
        m_pConnString = pConnString;
        m_pParamList = new ArrayList();
    }

    public IEnumerator Parse()
    {
        int nStart;
        string pStr = null;

        int nEnd;
        string pParam = null;
        string pValue = null;
        ConnParameter param = null;

        if ((m_pConnString == null) || (m_pConnString.Length == 0))
        {
            throw new Exception("Invalid Arg");
        }
        // The added ';' stays in the stored string and lets the loop treat the last pair like the
        // others.
        if (m_pConnString[m_pConnString.Length - 1] != ';')
        {
            m_pConnString = m_pConnString + ";";
        }
        nEnd = m_pConnString.IndexOf(";");
        //now get the params
        nStart = 0;
        pStr = null;
        while (nEnd != -1)
        {
            int nCount = nEnd - nStart;
            pStr = m_pConnString.Substring(nStart, nCount);
            nStart = 0;//start over for the next string

            // Only the first '=' splits, so "a=b=c" gives "a" and "b=c", and spaces around names
            // are kept. A piece without '=', such as the empty one in ";;", makes Substring throw.
            int nIndex = pStr.IndexOf("=");
            pParam = pStr.Substring(nStart, nIndex - nStart);
            pValue = pStr.Substring(nIndex + 1, pStr.Length - (nIndex + 1));
            pParam.TrimStart('\0');
            pParam.TrimEnd('\0');

            param = new ConnParameter(pParam, pValue);
            // Each call appends to the same list, so a second Parse returns every pair twice.
            m_pParamList.Add(param);
            nStart = nEnd + 1;
            nEnd = m_pConnString.IndexOf(";", nStart);
        }

        return m_pParamList.GetEnumerator();
    }

    public string ConnectionString
    {
        get
        {
            return m_pConnString;
        }
        set
        {
            m_pConnString = value;
        }
    }
}
