// Stand-in for the Localytics analytics service's session: nothing is sent; each call writes
// "analytics open", "analytics upload" or "analytics close" to standard output. An open on an
// open session and a close on a closed one do nothing.
using System;

public class LocalyticsSession
{
    bool isOpen;

    public LocalyticsSession(string appKey)
    {
    }

    public void open()
    {
        if (isOpen) { return; }
        isOpen = true;
        Console.WriteLine("analytics open");
    }

    public void upload()
    {
        Console.WriteLine("analytics upload");
    }

    public void close()
    {
        if (!isOpen) { return; }
        isOpen = false;
        Console.WriteLine("analytics close");
    }
}
