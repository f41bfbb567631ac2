/* Stand-in for an ELM327 OBD-II adapter (a device) on a pseudo-terminal linked at the path given.
 * It answers ATZ, ATI, ATSP0, ATE0/1 and ATS0/1 as the adapter does, and ATH0 and ATL0 (headers
 * and linefeeds, off after ATZ) with OK, each reply ending in its ">" prompt, and the requests 010C
 * (engine RPM), 010D (speed) and 0105 (coolant temperature) from the values given on the command
 * line. A line "RPM SPEED COOLANT" on standard input gives new values. Echo and spaces are on until
 * turned off.
 * Usage: elm327 LINK RPM SPEED_KMH COOLANT_C */
#include "pty.h"
#include <ctype.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <unistd.h>

static int echo = 1, spaces = 1;
static double rpm, speed, coolant;

/* The data bytes of a reply, e.g. "410C1AF8", as the adapter formats them. */
static void reply(char *out, const char *hex)
{
    char *o = out;
    for (size_t i = 0; i < strlen(hex); i += 2)
        o += sprintf(o, spaces ? "%.2s " : "%.2s", hex + i);
    strcpy(o, "\r");
}

static void answer(int master, const char *command, const char *raw)
{
    char out[256] = "", hex[32];
    if (echo) {
        strcat(out, raw);
        strcat(out, "\r");
    }
    char *o = out + strlen(out);
    if (!strcmp(command, "ATZ")) {
        echo = spaces = 1;
        sprintf(o, "\r\rELM327 v1.5\r");
    } else if (!strcmp(command, "ATI"))
        sprintf(o, "ELM327 v1.5\r");
    else if (!strcmp(command, "ATSP0") || !strcmp(command, "ATH0") || !strcmp(command, "ATL0"))
        sprintf(o, "OK\r");
    else if (!strncmp(command, "ATE", 3) || !strncmp(command, "ATS", 3)) {
        int on = command[3] == '1';
        if (command[2] == 'E')
            echo = on;
        else
            spaces = on;
        sprintf(o, "OK\r");
    } else {
        if (!strcmp(command, "010C"))
            sprintf(hex, "410C%04X", (unsigned)(rpm * 4) & 0xFFFF);
        else if (!strcmp(command, "010D"))
            sprintf(hex, "410D%02X", (unsigned)speed & 0xFF);
        else if (!strcmp(command, "0105"))
            sprintf(hex, "4105%02X", (unsigned)(coolant + 40) & 0xFF);
        else
            hex[0] = 0;
        if (hex[0])
            reply(o, hex);
        else
            sprintf(o, "?\r");
    }
    strcat(out, "\r>");
    if (write(master, out, strlen(out)) < 0)
        perror("write");
}

int main(int argc, char **argv)
{
    if (argc < 5) {
        fprintf(stderr, "usage: %s LINK RPM SPEED_KMH COOLANT_C\n", argv[0]);
        return 2;
    }
    rpm = atof(argv[2]);
    speed = atof(argv[3]);
    coolant = atof(argv[4]);
    int master = openLinkedPty(argv[1]);
    char raw[256], command[256];
    size_t length = 0;

    for (;;) {
        struct pollfd p[2] = { { master, POLLIN, 0 }, { 0, POLLIN, 0 } };
        poll(p, 2, 100);
        if (p[1].revents & POLLIN) {
            char line[128];
            if (fgets(line, sizeof line, stdin))
                sscanf(line, "%lf %lf %lf", &rpm, &speed, &coolant);
            else
                p[1].fd = -1;
        }
        if (!(p[0].revents & POLLIN))
            continue;
        char c;
        if (read(master, &c, 1) != 1)
            continue;
        if (c != '\r') {
            if (length < sizeof raw - 1 && c != '\n')
                raw[length++] = c;
            continue;
        }
        raw[length] = 0;
        size_t n = 0;
        for (size_t i = 0; i < length; i++)
            if (!isspace((unsigned char)raw[i]))
                command[n++] = toupper((unsigned char)raw[i]);
        command[n] = 0;
        length = 0;
        if (n)
            answer(master, command, raw);
    }
}
