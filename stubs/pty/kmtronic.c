/* Stand-in for the KMTronic four-relay USB board (a device) on a pseudo-terminal linked at the
 * path given. It takes the board's commands, three bytes each: 0xFF, the relay (1 to 4), and 0x01
 * to switch it on or 0x00 to switch it off. It prints "relay N on" or "relay N off" when a command
 * sets a relay to a state it was not known to be in, and "bad command" for other bytes.
 * Usage: kmtronic LINK */
#include "pty.h"
#include <stdio.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    if (argc < 2) {
        fprintf(stderr, "usage: %s LINK\n", argv[0]);
        return 2;
    }
    int master = openLinkedPty(argv[1]);
    int state[5] = { -1, -1, -1, -1, -1 };
    unsigned char command[3];
    int length = 0;

    for (;;) {
        unsigned char c;
        if (read(master, &c, 1) != 1) {
            usleep(100000); /* nobody has the port open */
            continue;
        }
        if (length == 0 && c != 0xFF) {
            printf("bad command %02X\n", c);
            fflush(stdout);
            continue;
        }
        command[length++] = c;
        if (length < 3)
            continue;
        length = 0;
        if (command[1] < 1 || command[1] > 4 || command[2] > 1) {
            printf("bad command %02X %02X %02X\n", command[0], command[1], command[2]);
        } else if (state[command[1]] != command[2]) {
            state[command[1]] = command[2];
            printf("relay %d %s\n", command[1], command[2] ? "on" : "off");
        }
        fflush(stdout);
    }
}
