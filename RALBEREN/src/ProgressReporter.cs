/*
 * Turns one output line into a progress value for NotifyX, skipping notification once StopFlag
 * returns true or NotifyX is null.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using System.Text.RegularExpressions;

internal sealed partial class ProgressReporter
{
    private int handleLine(String ss)
    {
        Trace.WriteLine(String.Format("line聽=聽聽聽[{0}]", ss));
        if(!StopFlag() && NotifyX!=null)
        {
            // Matching lines become empty and fail parsing; others stay intact, so "42" reports
            // 42.
            String t = Regex.Replace(ss,@"^[0myaris]+c.*?$", "");
            int per=0;
            if(int.TryParse(t,out per))
            {
                Trace.WriteLine(String.Format("lineInt聽=聽聽聽[{0}]", per));
                NotifyX(per);
            }
            else
            {
                String tt = Regex.Replace(ss,@"^[fdhri]+.*?$", "");
                double p=0;
                if(double.TryParse(tt,out p) && p>0)
                {
                    Trace.WriteLine(String.Format("doublep聽=聽聽聽[{0}]", p));
                    // Any positive number that is not an integer, such as "3.5", is reported as
                    // 100, not as its own value.
                    NotifyX(100);
                }
            }
        }
        return 0;
    }
}
