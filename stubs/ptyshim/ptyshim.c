/* Stand-in for a serial port's modem-control lines on a pseudo-terminal, which has none.
 * Loaded with LD_PRELOAD into the process that opens the stand-in line: TIOCMGET, TIOCMSET,
 * TIOCMBIS and TIOCMBIC succeed on a pty, on bits that are kept for each descriptor.
 * It steps in only when the real ioctl fails with ENOTTY. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

static int modem_bits[4096];

int ioctl( int fd, unsigned long request, ... )
{
  static int ( *real_ioctl )( int, unsigned long, ... );
  va_list ap;
  va_start( ap, request );
  void *arg = va_arg( ap, void * );
  va_end( ap );
  if( !real_ioctl )
    real_ioctl = dlsym( RTLD_NEXT, "ioctl" );

  int rc = real_ioctl( fd, request, arg );
  if( rc != -1 || errno != ENOTTY || fd < 0 || fd >= 4096 || !arg )
    return rc;

  int *bits = arg;
  switch( request )
  {
    case TIOCMGET: *bits = modem_bits[fd]; break;
    case TIOCMSET: modem_bits[fd] = *bits; break;
    case TIOCMBIS: modem_bits[fd] |= *bits; break;
    case TIOCMBIC: modem_bits[fd] &= ~*bits; break;
    default: return rc;
  }
  errno = 0;
  return 0;
}
