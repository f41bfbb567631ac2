/* Stand-in for the VM167 USB I/O card's library (vm167.dll), a device: the functions that the
 * VM167 plug-in calls. With VM167_ANALOG_FILE unset it finds no card; otherwise it finds one card
 * whose eight analog inputs (counts 0..1023, whitespace separated) are read from that file at each
 * call, and whose digital outputs are written, as a number, to VM167_DIGITAL_FILE. */
#include <stdio.h>
#include <stdlib.h>

/* Digital channels set as outputs by InOutMode: a nibble is output where its mode is 0. */
static int outputMask = 0xFF;

int OpenDevices(void)
{
    return getenv("VM167_ANALOG_FILE") ? 1 : 0;
}

void InOutMode(int cardAddress, int highNibble, int lowNibble)
{
    outputMask = (highNibble ? 0 : 0xF0) | (lowNibble ? 0 : 0x0F);
}

void ReadAllAnalog(int cardAddress, int *buffer)
{
    const char *name = getenv("VM167_ANALOG_FILE");
    FILE *f = name ? fopen(name, "r") : NULL;
    for (int i = 0; i < 8; i++)
        if (!f || fscanf(f, "%d", &buffer[i]) != 1)
            buffer[i] = 0;
    if (f)
        fclose(f);
}

void OutputAllDigital(int cardAddress, int data)
{
    const char *name = getenv("VM167_DIGITAL_FILE");
    FILE *f = name ? fopen(name, "w") : NULL;
    if (f) {
        fprintf(f, "%d\n", data & outputMask);
        fclose(f);
    }
}
