using System;
using System.Collections.Generic;

/// <summary>
/// "Type" cell of a script line: a plain line, a line the player answers, or one of its answers.
/// </summary>
public enum DialogType
{
    Statement,
    Answerable,
    Answer
}

/// <summary>
/// "Gen" cell of a script line: for both genders (N) or only when the player is male (M) or female (F).
/// </summary>
public enum GenderAssociation
{
    N,
    M,
    F
}

/// <summary>
/// One line of a conversation. Its id (text key "$script_" + id) is the "TextID" cell, or else
/// Conv + Line + Opt (when above 0) + Gen (when not N), e.g. "C1L32F".
/// </summary>
[Serializable]
public class DialogDataEntry
{
    public string m_dialogId;
    public string m_conversationId;
    public string m_lineId;
    public int m_optionNumber;
    public GenderAssociation m_genderAssociation;
    public DialogType m_dialogType;
    public string m_nextDialogId = string.Empty;
    public string m_animation;
    public CharacterAnimator.PlayFlag m_animationDuration;

    protected List<DialogDataAnswer> m_answers = new List<DialogDataAnswer>();

    public DialogDataEntry()
    {
        m_dialogType = DialogType.Statement;
    }

    public List<DialogDataAnswer> GetAnswers()
    {
        return m_answers;
    }

    public void AddAnswer(DialogDataAnswer answer)
    {
        m_answers.Add(answer);
    }
}
