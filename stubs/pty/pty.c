/* Pseudo-terminal helpers shared by the serial device stand-ins. */
#define _GNU_SOURCE
#include "pty.h"
#include <fcntl.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <termios.h>
#include <unistd.h>

int openLinkedPty(const char *linkPath)
{
    int master = posix_openpt(O_RDWR | O_NOCTTY);
    if (master < 0 || grantpt(master) || unlockpt(master)) {
        perror("posix_openpt");
        exit(1);
    }
    /* Raw mode is set on the device's side; closing it again marks the device as not open
     * (POLLHUP on the master) until a program opens it. */
    int slave = open(ptsname(master), O_RDWR | O_NOCTTY);
    struct termios raw;
    tcgetattr(slave, &raw);
    cfmakeraw(&raw);
    tcsetattr(slave, TCSANOW, &raw);
    close(slave);
    unlink(linkPath);
    if (symlink(ptsname(master), linkPath)) {
        perror(linkPath);
        exit(1);
    }
    return master;
}

int ptyPeerOpen(int master)
{
    struct pollfd p = { master, POLLIN, 0 };
    poll(&p, 1, 0);
    return !(p.revents & POLLHUP);
}
