using UnityEngine;

public class OneFileInfor
{
    public string m_Path = string.Empty;
    public int m_id;
    /// <summary>
    /// Both the start position and the size are int, so neither can go past int.MaxValue.
    /// </summary>
    public int m_StartPos;
    public int m_Size;

    public int m_PathLength;
    public byte[] m_data; 
    public OneFileInfor()
    {

    }
}
