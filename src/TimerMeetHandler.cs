/*
 * Signature for DownloadPlan's onTimer_Meet event; handlers receive one boolean flag.
 */
namespace Spider
{
    public delegate void TimerMeetHandler(bool start);
}
