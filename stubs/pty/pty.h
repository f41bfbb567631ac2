/* Opens a pseudo-terminal in raw mode and links its device at linkPath, for the serial
 * device stand-ins. Returns the master's descriptor, or exits on failure. */
#ifndef STUBS_PTY_H
#define STUBS_PTY_H
int openLinkedPty(const char *linkPath);
/* 1 while a program has the device open, else 0. */
int ptyPeerOpen(int master);
#endif
