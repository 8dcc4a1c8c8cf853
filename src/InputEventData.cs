/// <summary>
/// Event object carrying a data string. The parameterized constructor initializes it via
/// InitializeWithData; the parameterless one leaves data null.
/// </summary>
[P("InputEvent")]
internal sealed class InputEventData : n
{
    private string data;

    public InputEventData()
    {
    }

    [E]
    [q(1, true)]
    public InputEventData(string type, bool canBubble = false, bool cancelable = false, string data = null)
    {
        // Only this constructor replaces null data with an empty string; InitializeWithData stores
        // whatever it receives.
        this.InitializeWithData(type, canBubble, cancelable, data ?? string.Empty);
    }

    [P("data")]
    public string Data
    {
        get
        {
            return data;
        }
        private set
        {
            data = value;
        }
    }

    [P("initInputEvent")]
    public void InitializeWithData(string type, bool canBubble, bool cancelable, string data)
    {
        this.Z(type, canBubble, cancelable);
        this.Data = data;
    }
}
