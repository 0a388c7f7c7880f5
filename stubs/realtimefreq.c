/* Replacement for realtimefreq.dll: the per-band spectrum analysis is done for real here; only
   the recording device is a stand-in. Each file named in RTF_INPUT (separated by ':') is one
   device, read with libsndfile and delivered in real time as a device would, looping at its end. */
#include <math.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <sndfile.h>

#define Q 30.0          /* band centre over bandwidth, the same for every band */
#define RANGE_DB 60.0   /* level 0 lies this far below a full-scale sine, level 1 */

typedef struct {
  int ndev;
  char **paths;
  int running;
  float *wave;          /* the device's file, channels mixed to one */
  long frames;
  int fileRate, rate, nBands;
  double *a1, *a2, *gain, *y1, *y2, *power, *smooth;
  double pos;           /* read position in the file, in its own samples */
  long long taken;      /* samples delivered since RtfStart */
  struct timespec t0;
} Rtf;

static void FreeBands(Rtf *p)
{
  free(p->wave); free(p->a1); free(p->a2); free(p->gain);
  free(p->y1); free(p->y2); free(p->power); free(p->smooth);
  p->wave = NULL; p->a1 = p->a2 = p->gain = p->y1 = p->y2 = p->power = p->smooth = NULL;
}

void *RtfCreate(void)
{
  Rtf *p = calloc(1, sizeof(Rtf));
  const char *env = getenv("RTF_INPUT");
  if (env == NULL || *env == '\0') return p;
  char *list = strdup(env);
  for (char *tok = strtok(list, ":"); tok != NULL; tok = strtok(NULL, ":")) {
    p->paths = realloc(p->paths, (p->ndev + 1) * sizeof(char *));
    p->paths[p->ndev++] = strdup(tok);
  }
  free(list);
  return p;
}

void RtfRelease(Rtf *p)
{
  FreeBands(p);
  for (int i = 0; i < p->ndev; ++i) free(p->paths[i]);
  free(p->paths);
  free(p);
}

int RtfGetNumDevs(Rtf *p)
{
  return p->ndev;
}

char *RtfGetDevName(Rtf *p, int iDev)
{
  if (iDev < 0 || iDev >= p->ndev) return NULL;
  const char *slash = strrchr(p->paths[iDev], '/');
  return strdup(slash ? slash + 1 : p->paths[iDev]);
}

static int ReadWave(Rtf *p, const char *path)
{
  SF_INFO info;
  memset(&info, 0, sizeof(info));
  SNDFILE *f = sf_open(path, SFM_READ, &info);
  if (f == NULL) return 0;
  float *all = malloc(sizeof(float) * info.frames * info.channels);
  long got = (long)sf_readf_float(f, all, info.frames);
  sf_close(f);
  if (got <= 0) { free(all); return 0; }
  p->wave = malloc(sizeof(float) * got);
  for (long i = 0; i < got; ++i) {
    double sum = 0;
    for (int c = 0; c < info.channels; ++c) sum += all[i * info.channels + c];
    p->wave[i] = (float)(sum / info.channels);
  }
  free(all);
  p->frames = got;
  p->fileRate = info.samplerate;
  return 1;
}

int RtfStart(Rtf *p, int iDev, int nSamplesPerSec, int nBands, const double *pFreqs)
{
  p->running = 0;
  FreeBands(p);
  if (iDev < 0 || iDev >= p->ndev) return 0;
  if (!ReadWave(p, p->paths[iDev])) return 0;
  p->rate = nSamplesPerSec;
  p->nBands = nBands;
  p->a1 = malloc(sizeof(double) * nBands);
  p->a2 = malloc(sizeof(double) * nBands);
  p->gain = malloc(sizeof(double) * nBands);
  p->smooth = malloc(sizeof(double) * nBands);
  p->y1 = calloc(nBands, sizeof(double));
  p->y2 = calloc(nBands, sizeof(double));
  p->power = calloc(nBands, sizeof(double));
  for (int i = 0; i < nBands; ++i) {
    /* Two-pole resonator at the band frequency, scaled to unit gain there. */
    double w = 2 * M_PI * pFreqs[i] / nSamplesPerSec;
    double bw = 2 * M_PI * (pFreqs[i] / Q) / nSamplesPerSec;
    double r = exp(-bw / 2);
    p->a1[i] = 2 * r * cos(w);
    p->a2[i] = -r * r;
    double re = 1 - p->a1[i] * cos(w) - p->a2[i] * cos(2 * w);
    double im = p->a1[i] * sin(w) + p->a2[i] * sin(2 * w);
    p->gain[i] = sqrt(re * re + im * im);
    /* The power follows the output as fast as the resonator itself settles. */
    p->smooth[i] = 1 - r;
  }
  p->pos = 0;
  p->taken = 0;
  clock_gettime(CLOCK_MONOTONIC, &p->t0);
  p->running = 1;
  return 1;
}

void RtfStop(Rtf *p)
{
  p->running = 0;
}

int RtfGetSpect2(Rtf *p, double *pSpects, int nReadSamples)
{
  if (!p->running || nReadSamples <= 0) return 0;
  struct timespec now;
  clock_gettime(CLOCK_MONOTONIC, &now);
  double elapsed = (now.tv_sec - p->t0.tv_sec) + (now.tv_nsec - p->t0.tv_nsec) / 1e9;
  if ((long long)(elapsed * p->rate) - p->taken < nReadSamples) return 0;
  double step = (double)p->fileRate / p->rate;
  for (int n = 0; n < nReadSamples; ++n) {
    long i0 = (long)p->pos;
    double frac = p->pos - i0;
    double x = p->wave[i0] * (1 - frac) + p->wave[(i0 + 1) % p->frames] * frac;
    p->pos += step;
    while (p->pos >= p->frames) p->pos -= p->frames;
    for (int b = 0; b < p->nBands; ++b) {
      double y = p->gain[b] * x + p->a1[b] * p->y1[b] + p->a2[b] * p->y2[b];
      p->y2[b] = p->y1[b];
      p->y1[b] = y;
      p->power[b] += p->smooth[b] * (y * y - p->power[b]);
    }
  }
  p->taken += nReadSamples;
  for (int b = 0; b < p->nBands; ++b) {
    /* A full-scale sine has mean power 1/2: twice the power is 0 dB, level 1. */
    pSpects[b] = 1 + 10 * log10(2 * p->power[b] + 1e-12) / RANGE_DB;
  }
  return 1;
}
