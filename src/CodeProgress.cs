/*
 * Adapts the SevenZip ICodeProgress interface to a caller-supplied delegate: only
 * SetProgressPercent reports reach it, and SetProgress calls are ignored.
 */
using UnityEngine;
using SevenZip;

public class CodeProgress : ICodeProgress
{
    public delegate void ProgressDelegate(long fileSize, long processSize);
    public ProgressDelegate m_ProgressDelegate;

    public CodeProgress(ProgressDelegate del)
    {
        m_ProgressDelegate = del;
    }

    public void SetProgress(long inSize, long outSize)
    {
    }

    public void SetProgressPercent(long fileSize, long processSize)
    {
        m_ProgressDelegate(fileSize, processSize);
    }
}
