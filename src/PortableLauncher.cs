using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;

internal static class PortableLauncher
{
    /// <summary>
    /// Quotes one argument by the Windows command-line parsing rules, where backslashes are special
    /// only before a quote; for example a\"b becomes "a\\\"b", which parses back to a\"b.
    /// </summary>
    private static string QuoteArgument(string value)
    {
        var builder = new System.Text.StringBuilder("\"");
        var slashes = 0;
        foreach (var ch in value)
        {
            if (ch == '\\')
            {
                slashes++;
                continue;
            }
            if (ch == '"')
            {
                builder.Append('\\', slashes * 2 + 1);
                builder.Append('"');
            }
            else
            {
                builder.Append('\\', slashes);
                builder.Append(ch);
            }
            slashes = 0;
        }
        // Trailing backslashes are doubled so the closing quote is not escaped; C:\dir\ becomes
        // "C:\dir\\".
        builder.Append('\\', slashes * 2);
        builder.Append('"');
        return builder.ToString();
    }

    [STAThread]
    private static int Main(string[] args)
    {
        try
        {
            var root = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
            var electron = Path.Combine(root, "app", "ClaudeSavor.exe");
            var marker = Path.Combine(root, "app", "claudesavor-portable.json");
            // The marker file is only checked for existence, never read.
            if (!File.Exists(electron) || !File.Exists(marker))
            {
                throw new FileNotFoundException("便携版文件不完整。请完整解压 ZIP 后再运行 ClaudeSavor.exe。");
            }
            // Quoting each argument lets the child process rebuild the same argument array.
            var quoted = Array.ConvertAll(args, QuoteArgument);
            var start = new ProcessStartInfo(electron, string.Join(" ", quoted))
            {
                UseShellExecute = false,
                WorkingDirectory = root
            };
            // Electron treats ELECTRON_RUN_AS_NODE as a request to run as plain Node, so an
            // inherited value would stop the app from starting.
            start.EnvironmentVariables.Remove("ELECTRON_RUN_AS_NODE");
            // The launcher does not wait for the child, so it returns 0 as soon as the start
            // succeeds.
            using (var process = Process.Start(start))
            {
                if (process == null)
                {
                    throw new InvalidOperationException("无法启动 ClaudeSavor。");
                }
            }
            return 0;
        }
        catch (Exception error)
        {
            // Any failure is shown to the user and gives exit code 1.
            MessageBox.Show(error.Message, "ClaudeSavor 便携版", MessageBoxButtons.OK, MessageBoxIcon.Error);
            return 1;
        }
    }
}
