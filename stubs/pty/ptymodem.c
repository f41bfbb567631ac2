/* Stand-in for a USB serial adapter's modem-control lines (LD_PRELOAD library).
 * Mono's SerialPort.Open sets DTR and RTS with the TIOCM* ioctls, which a pseudo-terminal
 * refuses. On a pseudo-terminal this keeps the lines' state in the process instead, so the
 * dyno program's serial code opens the stand-ins' ports. Every other call goes to libc. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

static int modemLines = TIOCM_CTS | TIOCM_DSR | TIOCM_CD;

int ioctl(int fd, unsigned long request, ...)
{
    static int (*next)(int, unsigned long, ...);
    va_list args;
    va_start(args, request);
    void *arg = va_arg(args, void *);
    va_end(args);
    if (!next)
        next = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    int result = next(fd, request, arg);
    if (result == 0 || errno != ENOTTY || !isatty(fd))
        return result;

    switch (request) {
    case TIOCMGET: *(int *)arg = modemLines; return 0;
    case TIOCMSET: modemLines = *(int *)arg; return 0;
    case TIOCMBIS: modemLines |= *(int *)arg; return 0;
    case TIOCMBIC: modemLines &= ~*(int *)arg; return 0;
    }
    errno = ENOTTY;
    return result;
}
