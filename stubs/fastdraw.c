/* Stand-in for fastdraw.dll, the Windows double buffer: a pixel buffer in memory that is copied
   to an X window with Xlib. Under Mono a control's Handle is its X window id. */
#include <stdlib.h>
#include <X11/Xlib.h>
#include <X11/Xutil.h>

typedef struct {
  int width, height;
  unsigned int *pixels;   /* 0x00RRGGBB, as a 24-bit TrueColor visual takes it */
  Display *dpy;
  Window win;
  GC gc;
  XImage *image;
} Dbl;

void *DblCreate(int width, int height)
{
  Dbl *p = calloc(1, sizeof(Dbl));
  p->width = width;
  p->height = height;
  p->pixels = calloc((size_t)width * height, sizeof(unsigned int));
  return p;
}

int DblAttach(Dbl *p, unsigned long hWnd)
{
  p->dpy = XOpenDisplay(NULL);
  if (p->dpy == NULL) return 0;
  int screen = DefaultScreen(p->dpy);
  p->win = (Window)hWnd;
  p->gc = XCreateGC(p->dpy, p->win, 0, NULL);
  p->image = XCreateImage(p->dpy, DefaultVisual(p->dpy, screen), DefaultDepth(p->dpy, screen),
    ZPixmap, 0, (char *)p->pixels, p->width, p->height, 32, 0);
  return 1;
}

void DblLine(Dbl *p, int x, int y, int length, int bHorz,
  const unsigned char *pR, const unsigned char *pG, const unsigned char *pB)
{
  for (int i = 0; i < length; ++i) {
    int px = bHorz ? x + i : x, py = bHorz ? y : y + i;
    if (px < 0 || py < 0 || px >= p->width || py >= p->height) continue;
    p->pixels[py * p->width + px] = (pR[i] << 16) | (pG[i] << 8) | pB[i];
  }
}

int DblBlt(Dbl *p, int x, int y, int width, int height, int x2, int y2, int width2, int height2)
{
  (void)width2; (void)height2;  /* callers copy at 1:1 scale */
  if (p->dpy == NULL) return 0;
  if (x < 0) { width += x; x2 -= x; x = 0; }
  if (y < 0) { height += y; y2 -= y; y = 0; }
  if (x + width > p->width) width = p->width - x;
  if (y + height > p->height) height = p->height - y;
  if (width <= 0 || height <= 0) return 1;
  XPutImage(p->dpy, p->win, p->gc, p->image, x, y, x2, y2, width, height);
  XFlush(p->dpy);
  return 1;
}

void DblRelease(Dbl *p)
{
  if (p->dpy != NULL) {
    p->image->data = NULL;  /* the pixels are freed below */
    XDestroyImage(p->image);
    XFreeGC(p->dpy, p->gc);
    XCloseDisplay(p->dpy);
  }
  free(p->pixels);
  free(p);
}
