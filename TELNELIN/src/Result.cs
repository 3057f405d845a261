/// <summary>
/// One result of a quest task ("Key: Value" in the quest script); firing it sends "Task Result".
/// </summary>
public class Result
{
    public string questID;
    public string resultKey;
    public string resultValue;

    public Result(string questID, string resultKey, string resultValue)
    {
        this.questID = questID;
        this.resultKey = resultKey;
        this.resultValue = resultValue;
    }

    public void FireResult()
    {
        Message m = new Message("Task Result");
        m.AddParameter("Result Key", resultKey);
        m.AddParameter("Result Value", resultValue);
        m.AddParameter("Quest ID", questID);
        MessageCenter.PushMessage(m);
    }
}
