/*
 * Tests Form1 end to end by writing two-second sine-tone WAV files, naming them in RTF_INPUT,
 * showing the form and pumping the message loop so its timer captures and draws spectrum columns.
 * Private fields and static methods of Form1 are read, written and invoked through reflection.
 * Pixel checks compare a screen capture of the picture box against colors from Form1's own
 * MakeColor. With sets the variable before the form is constructed and closes the form in finally;
 * the last test reads fields after Close to check that the timer stops and hRtf is cleared.
 */
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace SpectNow.Tests
{
  // Each test shows a Form1 on the X display, with RTF_INPUT naming WAV files it writes, and lets
  // its timer run by pumping messages.
  public class Form1Tests
  {
    /// <summary>
    /// Includes NonPublic and Static so GetField and GetMethod also find private fields and static
    /// helpers such as PitchString, MakeColor and the protected OnMouseMove.
    /// </summary>
    private const BindingFlags ANY = BindingFlags.Public | BindingFlags.NonPublic
      | BindingFlags.Instance | BindingFlags.Static;
    /// <summary>
    /// Shared by every test, so a file with the same name is overwritten by each later Wav call.
    /// </summary>
    private static readonly string DIR = Path.Combine(Path.GetTempPath(), "spectnow-tests");

    /// <summary>
    /// Writes a 44-byte-header PCM WAV at 44100 Hz with n = 88200 samples, which is two seconds of
    /// audio.
    /// </summary>
    private static string Wav(string name, double freq)
    {
      // Does nothing if the folder already exists, so every call can run it.
      Directory.CreateDirectory(DIR);
      string path = Path.Combine(DIR, name);
      const int rate = 44100, n = 2 * rate;
      using (var w = new BinaryWriter(File.Create(path)))
      {
        w.Write(Encoding.ASCII.GetBytes("RIFF"));
        // RIFF size counts everything after the first 8 bytes: 36 + 2·88200 = 176436.
        w.Write(36 + 2 * n);
        w.Write(Encoding.ASCII.GetBytes("WAVEfmt "));
        // fmt chunk length 16, then format tag 1 (PCM) and one channel.
        w.Write(16);
        w.Write((short)1);
        w.Write((short)1);
        w.Write(rate);
        // Byte rate is the rate times 2 bytes per mono 16-bit frame, 88200; then block align 2 and
        // 16 bits per sample.
        w.Write(2 * rate);
        w.Write((short)2);
        w.Write((short)16);
        w.Write(Encoding.ASCII.GetBytes("data"));
        w.Write(2 * n);
        for (int i = 0; i < n; ++i)
        {
          // Amplitude 32000 stays below 32767, so the cast to short never wraps. With freq 0 every
          // sample is 0, which the guide-line test uses as silence.
          w.Write((short)(32000 * Math.Sin(2 * Math.PI * freq * i / rate)));
        }
      }
      return path;
    }

    private static void With(Action<Form1> job, params string[] wavs)
    {
      // Paths are joined with ':' in argument order, and the first test expects the device list in
      // that same order.
      Environment.SetEnvironmentVariable("RTF_INPUT", string.Join(":", wavs));
      var form = new Form1();
      try
      {
        form.Show();
        // Gives the form time to start capturing before the job inspects it.
        Pump(0.3);
        job(form);
      }
      finally
      {
        // Runs even when an assertion throws, so a failing test does not leave its window over the
        // next test's screen captures.
        form.Close();
      }
    }

    /// <summary>
    /// Timer ticks and paints run on this thread, so it must process messages; Thread.Sleep alone
    /// would block them. The 2 ms sleep keeps the loop from spinning.
    /// </summary>
    private static void Pump(double seconds)
    {
      var watch = Stopwatch.StartNew();
      while (watch.Elapsed.TotalSeconds < seconds)
      {
        Application.DoEvents();
        Thread.Sleep(2);
      }
    }

    private static T Get<T>(Form1 form, string name)
    {
      // The cast must match the field's exact type, for example int when unboxing xx.
      return (T)typeof(Form1).GetField(name, ANY).GetValue(form);
    }

    private static void Set(Form1 form, string name, object value)
    {
      typeof(Form1).GetField(name, ANY).SetValue(form, value);
    }

    private static object Call(string name, params object[] args)
    {
      // Invoke passes a null target, so only static methods can be called. For out or ref
      // parameters, Invoke writes the results back into args.
      return typeof(Form1).GetMethod(name, ANY).Invoke(null, args);
    }

    private static int Nearest(double[] freqs, double f)
    {
      // Index of the band whose frequency is closest to f. OrderBy is stable, so a tie goes to the
      // lower index.
      return Enumerable.Range(0, freqs.Length).OrderBy(i => Math.Abs(freqs[i] - f)).First();
    }

    private static int Brightest(double[] spects)
    {
      // Index of the first band holding the maximum value.
      return Array.IndexOf(spects, spects.Max());
    }

    // What the X display shows of the picture.
    private static Bitmap Shot(Form1 form)
    {
      var picture = Get<PictureBox>(form, "pictureBoxSpect");
      // Screen coordinates are used because CopyFromScreen reads the display, including any window
      // lying over the picture.
      var r = picture.RectangleToScreen(picture.ClientRectangle);
      var bmp = new Bitmap(r.Width, r.Height);
      using (var g = Graphics.FromImage(bmp))
      {
        g.CopyFromScreen(r.Location, Point.Empty, r.Size);
      }
      return bmp;
    }

    private static Color MakeColor(double v)
    {
      // Elements 1 to 3 are placeholders that the reflected MakeColor fills. They are read back
      // after the call as red, green and blue.
      var args = new object[] { v, 0, 0, 0 };
      Call("MakeColor", args);
      return Color.FromArgb((int)args[1], (int)args[2], (int)args[3]);
    }

    private static void AssertPixel(Color expected, Bitmap shot, int x, int y)
    {
      // Compares ARGB integers because Color equality would also compare names, so Color.White
      // would not equal an identical captured pixel.
      Assert.Equal(expected.ToArgb(), shot.GetPixel(x, y).ToArgb());
    }

    [Fact]
    public void StartShowsTheWindowAndCapturesTheFirstDeviceAt6000()
    {
      With(form =>
      {
        Assert.Equal("SpectNow Version 2.0", form.Text);
        Assert.Equal(new Point(0, 0), form.Location);
        Assert.Equal(353, Get<PictureBox>(form, "pictureBoxSpect").ClientSize.Height);
        var rates = Get<ListBox>(form, "listBoxSampleRate");
        var devices = Get<ListBox>(form, "listBoxDevice");
        Assert.Equal(new[] { 6000, 11025, 22050, 36000, 44100 }, rates.Items.Cast<int>());
        Assert.Equal(new[] { "tone.wav", "low.wav" }, devices.Items.Cast<string>());
        Assert.Equal(0, devices.SelectedIndex);
        Assert.Equal(6000, rates.SelectedItem);
        // xx is the drawing column; a different value after pumping shows that capture and drawing
        // are running.
        int x = Get<int>(form, "xx");
        Pump(0.3);
        Assert.NotEqual(x, Get<int>(form, "xx"));
      }, Wav("tone.wav", 1000), Wav("low.wav", 300));
    }

    [Fact]
    public void ChoosingADeviceRestartsCaptureOnItAndListsItsSources()
    {
      With(form =>
      {
        Get<ListBox>(form, "listBoxDevice").SelectedIndex = 1;
        Pump(0.8);
        // After switching to low.wav (300 Hz), the brightest band must be the one nearest 300 Hz.
        Assert.Equal(Nearest(Get<double[]>(form, "freqs"), 300), Brightest(Get<double[]>(form, "spects")));
        Assert.Equal(new[] { "Microphone", "Line In", "Stereo Mix" },
          Get<ListBox>(form, "listBoxSourceLine").Items.Cast<string>());
        Assert.True(Get<ListBox>(form, "listBoxDevice").Enabled);
      }, Wav("tone.wav", 1000), Wav("low.wav", 300));
      // With a single input file, the device list is disabled.
      With(form => Assert.False(Get<ListBox>(form, "listBoxDevice").Enabled), Wav("tone.wav", 1000));
    }

    [Fact]
    public void ChoosingARateSpreadsTheBandsFromHalfOfItDownTo50Hz()
    {
      With(form =>
      {
        Get<ListBox>(form, "listBoxSampleRate").SelectedIndex = 4;
        var freqs = Get<double[]>(form, "freqs");
        // At 44100 Hz the 353 bands run from 22050 down to 50 on a log scale. The middle index 176
        // therefore holds the geometric mean, √(22050·50) ≈ 1050.
        Assert.Equal(22050, freqs[0], 6);
        Assert.Equal(Math.Sqrt(22050 * 50), freqs[176], 6);
        Assert.Equal(50, freqs[352], 6);
        // 44100 / 300 = 147 blocks a second, matching the column rate checked in the drawing test.
        Assert.Equal(300, Get<int>(form, "nSamplesPerBlock"));
      }, Wav("tone.wav", 1000));
    }

    [Fact]
    public void AChosenSourceIsWrittenToTheMixerAndKeptWhenTheListReloads()
    {
      With(form =>
      {
        var sources = Get<ListBox>(form, "listBoxSourceLine");
        sources.SelectedIndex = 2;
        // The selected source index reaches the mixer, read back through the public static getter.
        Assert.Equal(2, Form1.MuxSelGetSelect());
        // A rate change reloads the source list, yet the same three items return and index 2 stays
        // selected.
        Get<ListBox>(form, "listBoxSampleRate").SelectedIndex = 1;
        Assert.Equal(3, sources.Items.Count);
        Assert.Equal(2, sources.SelectedIndex);
      }, Wav("mixer.wav", 1000));
    }

    [Fact]
    public void ColumnsAreDrawnAt147ASecondAndWrapWithTheToneBrightest()
    {
      With(form =>
      {
        int wide = Get<int>(form, "wide");
        var watch = Stopwatch.StartNew();
        int x0 = Get<int>(form, "xx");
        Pump(1);
        int x1 = Get<int>(form, "xx");
        // Adding wide before the modulo counts columns across one wrap. For example, with wide
        // 600, x0 590 and x1 130, the count is (130 − 590 + 600) % 600 = 140.
        Assert.InRange((x1 - x0 + wide) % wide / watch.Elapsed.TotalSeconds, 135, 160);
        var spects = Get<double[]>(form, "spects");
        Assert.Equal(Nearest(Get<double[]>(form, "freqs"), 1000), Brightest(spects));
        // The last column on the display is the last spectrum, row by row.
        var shot = Shot(form);
        for (int i = 0; i < 353; ++i)
        {
          // The column just left of xx holds the newest spectrum, with row i drawn from spects[i].
          AssertPixel(MakeColor(spects[i]), shot, x1 - 1, i);
        }
        // Starting three columns from the right edge, 0.2 s (about 29 columns) forces a wrap, so
        // xx lands in the left half.
        Set(form, "xx", wide - 3);
        Pump(0.2);
        Assert.InRange(Get<int>(form, "xx"), 1, wide / 2);
      }, Wav("tone.wav", 1000));
    }

    [Fact]
    public void GuideLinesInvertTheRowsAtASolidAndAtEDashed()
    {
      With(form =>
      {
        Get<CheckBox>(form, "checkBoxGuide").Checked = true;
        Pump(0.5);
        var freqs = Get<double[]>(form, "freqs");
        var invmask = Get<int[]>(form, "invmask");
        int a = Nearest(freqs, 440), e = Nearest(freqs, 659.26);
        // invmask is 1 at the row nearest A4 (440 Hz) and 2 at the row nearest E5 (659.26 Hz); the
        // top and bottom rows stay 0.
        Assert.Equal(1, invmask[a]);
        Assert.Equal(2, invmask[e]);
        Assert.Equal(0, invmask[0]);
        Assert.Equal(0, invmask[352]);
        var shot = Shot(form);
        int x = Get<int>(form, "xx");
        for (int i = x - 8; i < x; ++i)
        {
          AssertPixel(Color.White, shot, i, a);
          // The E row alternates by column parity, white on even x. The A row is solid white, and
          // its silent neighbour row stays black.
          AssertPixel(i % 2 == 0 ? Color.White : Color.Black, shot, i, e);
          AssertPixel(Color.Black, shot, i, a + 1);
        }
      }, Wav("silence.wav", 0));
    }

    [Fact]
    public void StopHoldsTheColumnsThroughARateChangeUntilStartedAgain()
    {
      With(form =>
      {
        // The same button toggles, so the second click below resumes capture.
        form.buttonStop.PerformClick();
        int x = Get<int>(form, "xx");
        Pump(0.3);
        Assert.Equal(x, Get<int>(form, "xx"));
        Get<ListBox>(form, "listBoxSampleRate").SelectedIndex = 4;
        Pump(0.3);
        Assert.Equal(x, Get<int>(form, "xx"));
        // While stopped, a rate change still recomputes the block size, but xx does not move.
        Assert.Equal(300, Get<int>(form, "nSamplesPerBlock"));
        form.buttonStop.PerformClick();
        Pump(0.3);
        Assert.NotEqual(x, Get<int>(form, "xx"));
      }, Wav("tone.wav", 1000));
    }

    [Fact]
    public void TheMouseOverThePictureShowsThatRowsPitch()
    {
      With(form =>
      {
        var picture = Get<PictureBox>(form, "pictureBoxSpect");
        var info = Get<TextBox>(form, "textBoxInfo");
        // OnMouseMove is protected on Control, so it is invoked by reflection to raise MouseMove
        // without a real pointer.
        var move = typeof(Control).GetMethod("OnMouseMove", ANY);
        move.Invoke(picture, new object[] { new MouseEventArgs(MouseButtons.None, 0, 10, 352, 0) });
        Assert.Equal("50.00fHz :  G1(+34cent)", info.Text);
        // y = 353 lies one past the last row, and the text still matches row 352 at 50 Hz.
        move.Invoke(picture, new object[] { new MouseEventArgs(MouseButtons.None, 0, 10, 353, 0) });
        Assert.Equal("50.00fHz :  G1(+34cent)", info.Text);
      }, Wav("tone.wav", 1000));
    }

    [Fact]
    public void PitchStringRoundsToTheNearestNoteAndTruncatesCents()
    {
      Assert.Equal("440.00fHz :  A4(+0cent)", Call("PitchString", 440.0));
      // 1200·log2(430/440) ≈ −39.8 cents, shown as −39, so cents are truncated toward zero rather
      // than rounded.
      Assert.Equal("430.00fHz :  A4(-39cent)", Call("PitchString", 430.0));
      // 455 Hz is nearer A#4 (≈466.16 Hz), about −41.9 cents away. Note names are right-aligned to
      // three characters, hence one space before A#4 and two before A4.
      Assert.Equal("455.00fHz : A#4(-41cent)", Call("PitchString", 455.0));
    }

    [Fact]
    public void ResizingFollowsTheWidthKeepsTheHeightAndRestartsPastTheEdge()
    {
      With(form =>
      {
        var picture = Get<PictureBox>(form, "pictureBoxSpect");
        // Equal minimum and maximum heights fix the form's height, so only the width can change.
        Assert.Equal(form.Height, form.MinimumSize.Height);
        Assert.Equal(form.Height, form.MaximumSize.Height);
        form.Width += 100;
        Assert.Equal(353, picture.ClientSize.Height);
        Assert.Equal(picture.ClientSize.Width, Get<int>(form, "wide"));
        // Parks xx on the last column so that shrinking the form leaves it past the new edge,
        // which resets it to 0.
        Set(form, "xx", picture.ClientSize.Width - 1);
        form.Width -= 100;
        Assert.Equal(picture.ClientSize.Width, Get<int>(form, "wide"));
        Assert.Equal(0, Get<int>(form, "xx"));
        // Widest the screen allows: columns past 1024 are drawn too.
        form.Width = form.MaximumSize.Width;
        Assert.InRange(Get<int>(form, "wide"), 1040, 4096);
        Set(form, "xx", 1024);
        Pump(0.2);
        int x = Get<int>(form, "xx"), tone = Nearest(Get<double[]>(form, "freqs"), 1000);
        AssertPixel(MakeColor(Get<double[]>(form, "spects")[tone]), Shot(form), x - 1, tone);
      }, Wav("tone.wav", 1000));
    }

    [Fact]
    public void AnExposedPictureIsDrawnAgainAndClosingReleasesTheLibraries()
    {
      // Keeps the form reference after With returns, so its fields can be inspected once Close has
      // run.
      Form1 closed = null;
      With(form =>
      {
        closed = form;
        // Stopping first keeps the picture still, so any pixel change comes only from the covering
        // window.
        form.buttonStop.PerformClick();
        Pump(0.2);
        var before = Shot(form);
        // Placed so that it overlaps picture pixel (100, 150), which the next assertion checks.
        var cover = new Form { StartPosition = FormStartPosition.Manual, Location = new Point(60, 250) };
        cover.Show();
        Pump(0.3);
        Assert.NotEqual(before.GetPixel(100, 150), Shot(form).GetPixel(100, 150));
        cover.Close();
        Pump(0.3);
        // The uncovered pixel must match the earlier capture, showing that the picture is
        // repainted after exposure.
        Assert.Equal(before.GetPixel(100, 150), Shot(form).GetPixel(100, 150));
      }, Wav("tone.wav", 1000));
      Assert.False(Get<System.Windows.Forms.Timer>(closed, "timerToDraw").Enabled);
      Assert.Equal(IntPtr.Zero, Get<IntPtr>(closed, "hRtf"));
    }

    [Fact]
    public void MakeColorRampsFromBlackToWhite()
    {
      // Values below 0 clamp to black, and values of 1 or more clamp to white. The midpoint 0.5
      // gives (0, 255, 127).
      Assert.Equal(Color.Black.ToArgb(), MakeColor(-0.1).ToArgb());
      Assert.Equal(Color.White.ToArgb(), MakeColor(1).ToArgb());
      Assert.Equal(Color.White.ToArgb(), MakeColor(2).ToArgb());
      Assert.Equal(Color.FromArgb(0, 255, 127).ToArgb(), MakeColor(0.5).ToArgb());
    }
  }
}
