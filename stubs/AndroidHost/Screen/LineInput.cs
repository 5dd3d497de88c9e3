// Stand-in for the Android input system: the typed lines of standard input, read on their own
// thread, so the main thread keeps running while it waits for the next one. The end of the input
// (a replayed file, or Ctrl-D) ends the run.
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;

namespace AndroidHost.Screen
{
    public class LineInput
    {
        readonly BlockingCollection<string> mLines = new BlockingCollection<string>();

        public LineInput(TextReader reader)
        {
            new Thread(() =>
            {
                string line;
                while ((line = reader.ReadLine()) != null)
                    mLines.Add(line);
                mLines.CompleteAdding();
            }) { IsBackground = true, Name = "stdin" }.Start();
        }

        public bool IsEnded => mLines.IsCompleted;

        public bool TryTake(out string line, int milliseconds) => mLines.TryTake(out line, milliseconds);
    }
}
