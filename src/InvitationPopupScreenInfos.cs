/// <summary>
/// A game invitation popup's texts and answers; Time is the number of seconds before the
/// invitation is rejected on its own.
/// </summary>
public class InvitationPopupScreenInfos : com.garrarel.coltexpress.GenericPopupScreenInfos
{
    public int Time;
}
