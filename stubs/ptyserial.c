/*
 * Stands in for the serial-port driver behind a pseudo-terminal, so that Mono's SerialPort can
 * open the STN responder's pty (stn_responder.py). LD_PRELOAD it: when the kernel answers ENOTTY
 * on a pty for the modem-line ioctls (TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC, which Mono uses for
 * DTR and RTS) or for TIOCGSERIAL/TIOCSSERIAL (which Mono uses to set 500000 and 1000000 baud
 * through a custom divisor), it answers them here. The lines are wired as a null-modem loop:
 * CTS follows RTS, DSR and CD follow DTR. The serial settings are kept per descriptor, with a
 * 24 MHz base clock so that those speeds get whole divisors.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <linux/serial.h>
#include <stdarg.h>
#include <string.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/syscall.h>
#include <sys/sysmacros.h>
#include <unistd.h>

#define NFD 1024

static int lines[NFD];
static struct serial_struct ser[NFD];

/* Unix98 pty slaves have majors 136..143. */
static int is_pty(int fd, struct stat *st)
{
    return fd >= 0 && fd < NFD && fstat(fd, st) == 0 && S_ISCHR(st->st_mode)
        && major(st->st_rdev) >= 136 && major(st->st_rdev) <= 143;
}

int ioctl(int fd, unsigned long request, ...)
{
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);
    long r = syscall(SYS_ioctl, fd, request, arg);
    int e = errno;
    struct stat st;
    if (r != -1 || e != ENOTTY || !is_pty(fd, &st)) {
        errno = e;
        return (int)r;
    }
    int *v = arg;
    switch (request) {
    case TIOCMGET:
        *v = lines[fd] | (lines[fd] & TIOCM_RTS ? TIOCM_CTS : 0)
           | (lines[fd] & TIOCM_DTR ? TIOCM_DSR | TIOCM_CD : 0);
        return 0;
    case TIOCMSET:
        lines[fd] = *v & (TIOCM_DTR | TIOCM_RTS);
        return 0;
    case TIOCMBIS:
        lines[fd] |= *v & (TIOCM_DTR | TIOCM_RTS);
        return 0;
    case TIOCMBIC:
        lines[fd] &= ~*v;
        return 0;
    case TIOCGSERIAL:
        if (ser[fd].baud_base == 0) {
            ser[fd].line = minor(st.st_rdev);
            ser[fd].baud_base = 24000000;
        }
        memcpy(arg, &ser[fd], sizeof ser[fd]);
        return 0;
    case TIOCSSERIAL:
        memcpy(&ser[fd], arg, sizeof ser[fd]);
        return 0;
    }
    errno = ENOTTY;
    return -1;
}
