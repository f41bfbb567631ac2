/* Stand-in for the dyno box (a device). Opens a pseudo-terminal, links it at the path given,
 * and, while a program has it open, sends the sample lines of the given file at a steady rate,
 * from its first line again at each new connection and round again at its end. Every command
 * line the program sends is printed on standard output.
 * Usage: dynobox LINK SAMPLES_FILE [INTERVAL_MS]   (interval 100 ms unless given) */
#include "pty.h"
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>
#include <unistd.h>

int main(int argc, char **argv)
{
    if (argc < 3) {
        fprintf(stderr, "usage: %s LINK SAMPLES_FILE [INTERVAL_MS]\n", argv[0]);
        return 2;
    }
    FILE *samples = fopen(argv[2], "r");
    if (!samples) {
        perror(argv[2]);
        return 1;
    }
    int interval = argc > 3 ? atoi(argv[3]) : 100;
    int master = openLinkedPty(argv[1]);
    char line[1024], command[1024];
    size_t commandLength = 0;

    for (;;) {
        if (!ptyPeerOpen(master)) {
            rewind(samples);
            usleep(interval * 1000);
            continue;
        }
        if (!fgets(line, sizeof line, samples)) {
            rewind(samples);
            if (!fgets(line, sizeof line, samples))
                return 1;
        }
        line[strcspn(line, "\r\n")] = 0;
        strcat(line, "\n");
        if (write(master, line, strlen(line)) < 0)
            continue;

        struct timespec now, until;
        clock_gettime(CLOCK_MONOTONIC, &until);
        until.tv_nsec += (long)interval * 1000000;
        until.tv_sec += until.tv_nsec / 1000000000;
        until.tv_nsec %= 1000000000;
        for (;;) {
            clock_gettime(CLOCK_MONOTONIC, &now);
            long left = (until.tv_sec - now.tv_sec) * 1000 + (until.tv_nsec - now.tv_nsec) / 1000000;
            struct pollfd p = { master, POLLIN, 0 };
            if (left <= 0 || poll(&p, 1, left) <= 0 || !(p.revents & POLLIN))
                break;
            char c;
            if (read(master, &c, 1) != 1)
                break;
            if (c == '\n' || commandLength == sizeof command - 1) {
                command[commandLength] = 0;
                printf("%s\n", command);
                fflush(stdout);
                commandLength = 0;
            } else if (c != '\r') {
                command[commandLength++] = c;
            }
        }
    }
}
