/*
 * Draws a live scrolling spectrogram through native analysis, drawing and mixer libraries.
 * Form1_Load creates the analyzer handle hRtf and an off-screen buffer hDbl bound to the picture
 * box, then fills the device, sample-rate and source lists. A change of device or rate runs
 * StartWork, which rebuilds the band frequencies and guide mask and restarts analysis. Each timer
 * tick drains finished spectra, writes each one as a column at xx (wrapping at wide) and copies
 * only the new columns to the screen. Mouse movement maps a pixel row back through freqs to a
 * pitch readout.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace SpectNow
{
  public partial class Form1 : Form
  {
    /////////////////////////////////////////////////////////////////////
    // RtfPlus
    [DllImport("realtimefreq.dll")]
    public static extern IntPtr RtfCreate();
    [DllImport("realtimefreq.dll")]
    public static extern void RtfRelease(IntPtr hRtf);
    [DllImport("realtimefreq.dll")]
    public static extern int RtfGetNumDevs(IntPtr hRtf);
    [DllImport("realtimefreq.dll")]
    public static extern string RtfGetDevName(IntPtr hRtf, int iDev);
    [DllImport("realtimefreq.dll")]
    public static extern int RtfStart(
      IntPtr hRtf, int iDev, int nSamplesPerSec, int nBands, double[] pFreqs);
    [DllImport("realtimefreq.dll")]
    public static extern void RtfStop(IntPtr hRtf);
    [DllImport("realtimefreq.dll")]
    public static extern int RtfGetSpect(IntPtr hRtf, double[] pSpects);
    [DllImport("realtimefreq.dll")]
    public static extern int RtfGetSpect2(IntPtr hRtf, double[] pSpects, int nReadSamples);
    ///////////////////////////////////////////////////////////////////////
    // DoubleBuffer
    [DllImport("fastdraw.dll")]
    public static extern IntPtr DblCreate(int width, int height);
    [DllImport("fastdraw.dll")]
    public static extern void DblRelease(IntPtr hDbl);
    [DllImport("fastdraw.dll")]
    public static extern bool DblAttach(IntPtr hDbl, IntPtr hWnd);
    [DllImport("fastdraw.dll")]
    public static extern void DblDetach(IntPtr hDbl);
    [DllImport("fastdraw.dll")]
    public static extern void DblPixel(IntPtr hDbl, int x, int y, byte r, byte g, byte b);
    [DllImport("fastdraw.dll")]
    public static extern void DblLine(IntPtr hDbl, int x, int y, int length, bool bHorz,
      byte[] pR, byte[] pG, byte[] pB);
    [DllImport("fastdraw.dll")]
    public static extern bool DblBlt(IntPtr hDbl, int x, int y, int width, int height,
      int x2, int y2, int width2, int height2);
    /// <summary>
    /// Copies a region of the same size from the buffer at (x, y) to the window at (x2, y2).
    /// </summary>
    public static bool DblBltNoStretch(IntPtr hDbl, int x, int y, int width, int height, int x2, int y2)
    {
      return DblBlt(hDbl, x, y, width, height, x2, y2, width, height);
    }
    ///////////////////////////////////////////////////////////////////////
    // MuxSel
    [DllImport("audioutil.dll")]
    public static extern void MuxSelLoadDeviceA(string name);
    [DllImport("audioutil.dll")]
    public static extern int MuxSelGetSourceCount();
    [DllImport("audioutil.dll")]
    public static extern string MuxSelGetSourceNameA(int index);
    [DllImport("audioutil.dll")]
    public static extern int MuxSelGetSelect();
    [DllImport("audioutil.dll")]
    public static extern void MuxSelSetSelect(int index);
    ////////////////////////////////////////////////////////////////////////
    public static readonly string[] NOTENAME 
      = { " C", "C#", " D", "D#", " E", " F", "F#", " G", "G#",   " A", "A#", " B" };
    public const int COLLOW = 0;
    public const int COLHIGH = 255;
    public static readonly int[,] COLORTABLE = { 
      {COLLOW, COLLOW, COLLOW}, 
      {COLHIGH, COLLOW, COLHIGH}, {COLLOW, COLLOW, COLHIGH}, 
      {COLLOW, COLHIGH, COLHIGH}, {COLLOW, COLHIGH, COLLOW}, 
      {COLHIGH, COLHIGH, COLLOW}, {COLHIGH, COLLOW, COLLOW}, 
      {COLHIGH, COLHIGH, COLHIGH} 
    };
    public static readonly int COLORNUMBER = COLORTABLE.GetLength(0) - 1;
    private const int INITWIDE = 520;//352+8+160
    private const int NUMBANDS = 353;
    private IntPtr hRtf;
    private double[] freqs;
    private double[] spects;
    private int wide;
    private int xx;
    private IntPtr hDbl;
    private byte[] ar, ag, ab;
    private int[] invmask;
    private bool bWork;
    private int nSamplesPerBlock;
    /// <summary>
    /// From Frequency to Pitch
    /// </summary>
    private static string PitchString(double freq)
    {
      // Rounds to the nearest MIDI note, where 69 is A at 440 Hz; for 450 Hz, 12·log2(450/440)+69
      // ≈ 69.39, so noten is 69, refer is 440 and cent ≈ +38, giving "450.00fHz :  A4(+38cent)".
      int noten = (int)Math.Floor(12 * Math.Log(freq / 440) / Math.Log(2) + 69 + 0.5);
      double refer = 440 * Math.Exp(Math.Log(2) * (noten - 69) / 12);
      double cent = 1200 * (Math.Log(freq) - Math.Log(refer)) / Math.Log(2);
      int notei = noten % 12;
      return String.Format("{0:#.00}fHz : {1}{2}({3}{4}cent)",
        freq, NOTENAME[notei], noten / 12 - 1, (cent < 0) ? '-' : '+', (int)Math.Abs(cent));
    }
    /// <summary>
    /// Maps a value to a color by interpolating linearly between neighbouring COLORTABLE rows:
    /// below 0 is the first row, 1 or above the last row. For v = 0.5, v·7 = 3.5 blends rows 3 and
    /// 4 half and half, giving (0, 255, 127).
    /// </summary>
    private static void MakeColor(double v, ref int r, ref int g, ref int b)
    {
      if (v < 0) 
      { 
        r = COLORTABLE[0, 0]; 
        g = COLORTABLE[0, 1]; 
        b = COLORTABLE[0, 2];
        return;
      }
      if (v >= 1)
      {
        r = COLORTABLE[COLORNUMBER, 0];
        g = COLORTABLE[COLORNUMBER, 1];
        b = COLORTABLE[COLORNUMBER, 2];
        return;
      }
      v *= COLORNUMBER;
      int iv = (int)Math.Floor(v);
      int jv = iv + 1;
      v -= iv;
      r = (int)(COLORTABLE[iv, 0] * (1 - v) + COLORTABLE[jv, 0] * v);
      g = (int)(COLORTABLE[iv, 1] * (1 - v) + COLORTABLE[jv, 1] * v);
      b = (int)(COLORTABLE[iv, 2] * (1 - v) + COLORTABLE[jv, 2] * v);
    }
    public Form1()
    {
      InitializeComponent();
      // hRtf stays zero until Form1_Load creates the analyzer.
      hRtf = IntPtr.Zero;
    }
    private double NoteFreq(double note)
    {
      return 440 * Math.Pow(2, (note - 69) / 12);
    }
    private void Form1_Load(object sender, EventArgs e)
    {
      hRtf = RtfCreate();
      timerToDraw.Enabled = true;
      bWork = true;
      // Grows the form so the picture's client area becomes INITWIDE pixels wide and NUMBANDS rows
      // high, one pixel row per band; fixing the minimum and maximum heights at h lets only the
      // width change.
      int dw = INITWIDE - pictureBoxSpect.ClientSize.Width;
      int dh = NUMBANDS  - pictureBoxSpect.ClientSize.Height;
      int w = Size.Width + dw;
      int h = Size.Height + dh;
      MinimumSize = new Size(Size.Width, h);
      MaximumSize = new Size(Screen.GetWorkingArea(this).Width, h);
      Size = new Size(w, h);
      StartPosition = FormStartPosition.Manual;
      Location = new Point(0, 0);
      xx = 0;
      spects = new double[NUMBANDS];
      ar = new byte[NUMBANDS];
      ag = new byte[NUMBANDS];
      ab = new byte[NUMBANDS];
      // The buffer is as wide as the widest the form may grow, so every column of the picture fits.
      hDbl = DblCreate(Math.Max(1024, MaximumSize.Width), 768);
      DblAttach(hDbl, pictureBoxSpect.Handle);
      // Sample Rate
      listBoxSampleRate.Items.Clear();
      listBoxSampleRate.Items.Add(6000);
      listBoxSampleRate.Items.Add(11025);
      listBoxSampleRate.Items.Add(22050);
      listBoxSampleRate.Items.Add(36000);
      listBoxSampleRate.Items.Add(44100);
      // Device
      UpdateDevice();
      // Source Line
      UpdateSource();
      // Default
      listBoxDevice.SetSelected(0, true);
      // Selecting the device first runs StartWork while no rate is selected, so it returns early;
      // selecting the rate then starts analysis.
      listBoxSampleRate.SetSelected(0, true);
    }
    /// <summary>
    /// Spaces the bands geometrically from high at index 0 (top row) down to low at the last index;
    /// with a 6000 Hz rate the range is 3000 to 50 Hz and the middle band, 176, is √(3000·50) ≈ 387
    /// Hz.
    /// </summary>
    private void SetupFreqs(double low, double high)
    {
      freqs = new double[NUMBANDS];
      for (int i = 0; i < NUMBANDS; ++i) {
        freqs[i] = Math.Pow(high, (NUMBANDS - 1 - i) / (NUMBANDS - 1.0)) * Math.Pow(low, i / (NUMBANDS - 1.0));
      }
      invmask = new int[NUMBANDS];
      for (int i = 0; i < NUMBANDS; ++i)
      {
        invmask[i] = 0;
      }
      // Marks the band nearest each E (value 2) and each A (value 1) among MIDI notes 0 to 126;
      // the tick uses these values as column divisors for the guide lines.
      for (int i = 0; i < 127; ++i)
      {
        int notei = i % 12;
        if (notei == 4 || notei == 9)
        {
          // find near
          double f = NoteFreq(i);
          int near = 0;
          double margin = Math.Abs(freqs[0] - f);
          for (int j = 1; j < NUMBANDS; ++j)
          {
            double curmargin = Math.Abs(freqs[j] - f);
            if (curmargin < margin)
            {
              margin = curmargin;
              near = j;
            }
          }
          invmask[near] = (notei == 9) ? 1 : 2;
        }
      }
      // Notes outside the band range all land on the first or last band in the nearest search, so
      // both end marks are cleared.
      invmask[0] = 0;
      invmask[NUMBANDS - 1] = 0;
    }
    private void UpdateDevice()
    {
      int ndev = RtfGetNumDevs(hRtf);
      listBoxDevice.Items.Clear();
      for (int i = 0; i < ndev; ++i)
      {
        listBoxDevice.Items.Add(RtfGetDevName(hRtf, i));
      }
      // A list with exactly one device is disabled.
      if (ndev == 1) listBoxDevice.Enabled = false;
    }
    private void UpdateSource()
    {
      int n = MuxSelGetSourceCount();
      listBoxSourceLine.Items.Clear();
      for (int i = 0; i < n; ++i)
      {
        listBoxSourceLine.Items.Add(MuxSelGetSourceNameA(i));
      }
      // Shows the mixer's current source as selected.
      listBoxSourceLine.SelectedIndex = MuxSelGetSelect();
    }
    private void listBoxSourceLine_SelectedIndexChanged(object sender, EventArgs e)
    {
      MuxSelSetSelect(listBoxSourceLine.SelectedIndex);
    }

    private void StartWork()
    {
      // Stops any running analysis before restarting with the new settings.
      StopWork();
      int idev = listBoxDevice.SelectedIndex;
      if (listBoxSampleRate.SelectedItems.Count != 1) return;
      int nSamplesPerSec = int.Parse(listBoxSampleRate.SelectedItem.ToString());
      SetupFreqs(50, nSamplesPerSec/2);
      // Gives about 147 blocks per second; 44100 Hz yields 300 samples per block and 6000 Hz
      // yields 40.
      nSamplesPerBlock = nSamplesPerSec / 147;
      RtfStart(hRtf, idev, nSamplesPerSec, NUMBANDS, freqs);
      MuxSelLoadDeviceA(RtfGetDevName(hRtf, idev));
      // Reloads the source list for the mixer of the newly chosen device.
      UpdateSource();
      // When paused, analysis is stopped again right away, but the device and source lists are
      // still updated.
      if (!bWork) StopWork();
    }
    private void StopWork()
    {
      RtfStop(hRtf);
    }
    private void listBoxDevice_SelectedIndexChanged(object sender, EventArgs e)
    {
      StartWork();
    }
    private void Form1_FormClosed(object sender, FormClosedEventArgs e)
    {
      // The timer is disabled first so no tick can use the handles after they are released.
      timerToDraw.Enabled = false;
      RtfRelease(hRtf);
      hRtf = IntPtr.Zero;
      DblRelease(hDbl);
    }

    private void timerToDraw_Tick(object sender, EventArgs e)
    {
      bool grd = checkBoxGuide.Checked;
      int xxbk = xx;
      // Reads blocks for as long as RtfGetSpect2 returns 1, writing one buffer column per block
      // and wrapping xx at wide.
      while (RtfGetSpect2(hRtf, spects, nSamplesPerBlock) == 1)
      {
        for (int i = 0; i < NUMBANDS; ++i)
        {
          int cr = COLLOW, cg = COLLOW, cb = COLLOW;
          MakeColor(spects[i], ref cr, ref cg, ref cb);
          // With guides on, a marked band is inverted where xx is divisible by its mask value:
          // every column for A (solid line), every second column for E (dotted line).
          if (!grd || invmask[i] == 0 || xx % invmask[i] > 0)
          {
            ar[i] = (byte)cr;
            ag[i] = (byte)cg;
            ab[i] = (byte)cb;
          }
          else
          {
            ar[i] = (byte)(COLHIGH - cr);
            ag[i] = (byte)(COLHIGH - cg);
            ab[i] = (byte)(COLHIGH - cb);
          }
        }
        DblLine(hDbl, xx, 0, NUMBANDS, false, ar, ag, ab);
        xx = (xx + 1) % wide;
      }
      // Copies only the columns written during this tick; after a wrap the new columns are copied
      // as two pieces, from xxbk to the right edge and from 0 to xx. With no new block xx equals
      // xxbk, so the right-hand piece from xxbk is copied again.
      if (xx > xxbk)
      {
        DblBltNoStretch(hDbl, xxbk, 0, xx - xxbk, NUMBANDS, xxbk, 0);
      }
      else
      {
        DblBltNoStretch(hDbl, xxbk, 0, wide - xxbk, NUMBANDS, xxbk, 0);
        DblBltNoStretch(hDbl, 0, 0, xx, NUMBANDS, 0, 0);
      }
    }
    private void Repaint()
    {
      // Copies the first Size.Width columns, the form's outer width, of all band rows from the
      // buffer.
      DblBltNoStretch(hDbl, 0, 0, Size.Width, NUMBANDS, 0, 0);
    }
    private void pictureBoxSpect_Paint(object sender, PaintEventArgs e)
    {
      Repaint();
    }
    private void pictureBoxSpect_MouseMove(object sender, MouseEventArgs e)
    {
      int y = e.Y;
      // Rows outside the band range are ignored; inside it, row y is exactly band y.
      if (y < 0 || y >= NUMBANDS) return;
      double f = freqs[y];
      textBoxInfo.Text = PitchString(f);
      
    }
    private void Form1_KeyDown(object sender, KeyEventArgs e)
    {
    }
    private void buttonStop_Click(object sender, EventArgs e)
    {
      // Toggles the running state; StartWork also reads bWork, so a later device or rate change
      // respects a pause.
      bWork = !bWork;
      if (bWork) StartWork(); else StopWork();
    }
    private void listBoxSampleRate_SelectedIndexChanged(object sender, EventArgs e)
    {
      StartWork();
    }

    private void Form1_SizeChanged(object sender, EventArgs e)
    {
      // Minimized windows are skipped so wide keeps its last usable width.
      if (WindowState == FormWindowState.Minimized) return;
      wide = pictureBoxSpect.ClientSize.Width;
      // Restarts the write column when the picture becomes narrower than the current position.
      if (xx >= wide) xx = 0;
    }
  }
}
