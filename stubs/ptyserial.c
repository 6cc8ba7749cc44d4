/* Stand-in shim for the serial port when it is a pseudo-terminal (the servo bus stand-in), loaded with
 * LD_PRELOAD. Mono's SerialPort sets modem lines and custom bauds with ioctls that a pseudo-terminal
 * refuses (ENOTTY): the modem-line calls succeed, TIOCGSERIAL answers baud_base 72000000, and
 * TIOCSSERIAL's custom divisor becomes a BOTHER baud set with TCSETS2, so that the bus sees the real baud. */
#define _GNU_SOURCE
#include <asm/termbits.h>
#include <dlfcn.h>
#include <errno.h>
#include <linux/serial.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>

#define BAUD_BASE 72000000

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    if (!real)
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    int rc = real(fd, request, arg);
    if (rc == 0 || errno != ENOTTY)
        return rc;

    struct serial_struct *serial = arg;
    struct termios2 t;
    switch (request) {
    case TIOCMGET:
        *(int *)arg = 0;
        return 0;
    case TIOCMSET:
    case TIOCMBIS:
    case TIOCMBIC:
        return 0;
    case TIOCGSERIAL:
        memset(serial, 0, sizeof *serial);
        serial->baud_base = BAUD_BASE;
        return 0;
    case TIOCSSERIAL:
        if (serial->custom_divisor <= 0 || real(fd, TCGETS2, &t) != 0)
            return -1;
        t.c_cflag = (t.c_cflag & ~CBAUD) | BOTHER;
        t.c_ispeed = t.c_ospeed = BAUD_BASE / serial->custom_divisor;
        return real(fd, TCSETS2, &t);
    }
    errno = ENOTTY;
    return rc;
}
