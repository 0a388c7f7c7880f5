/* Stand-in for audioutil.dll, the sound card's recording-source mixer. Every device offers the
   same sources; the source selected on each device is kept while the program runs. */
#include <stdlib.h>
#include <string.h>

static const char *SOURCES[] = { "Microphone", "Line In", "Stereo Mix" };
#define NSOURCES 3

static char **names;
static int *selects;
static int ndev;
static int current = -1;

void MuxSelLoadDeviceA(const char *name)
{
  for (current = 0; current < ndev; ++current) {
    if (strcmp(names[current], name) == 0) return;
  }
  names = realloc(names, (ndev + 1) * sizeof(char *));
  selects = realloc(selects, (ndev + 1) * sizeof(int));
  names[ndev] = strdup(name);
  selects[ndev] = 0;
  current = ndev++;
}

int MuxSelGetSourceCount(void)
{
  return current < 0 ? 0 : NSOURCES;
}

char *MuxSelGetSourceNameA(int index)
{
  return strdup(SOURCES[index]);
}

int MuxSelGetSelect(void)
{
  return current < 0 ? -1 : selects[current];
}

void MuxSelSetSelect(int index)
{
  if (current >= 0) selects[current] = index;
}
