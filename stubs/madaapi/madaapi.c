/* Stand-in for the Geidea terminal's native API (madaapi.dll). Each call opens the link to the terminal
   (the serial port COM<port>, a path in the working folder, or a TCP connection to the address and port
   given as text), sends the command and waits for the terminal's answer. Results: -3 when the link cannot
   be opened, -2 when nothing answers within ANSWER_TIMEOUT_MS, -4 when something answers, since this
   stand-in speaks no terminal protocol to acknowledge it. No output field is written. */
#include <arpa/inet.h>
#include <ctype.h>
#include <fcntl.h>
#include <poll.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/socket.h>
#include <termios.h>
#include <unistd.h>

#define NO_RESPONSE_RECEIVED (-2)
#define NOT_ABLE_TO_OPEN_PORT (-3)
#define ACKNOWLEDGEMENT_FAILED (-4)
#define ANSWER_TIMEOUT_MS 5000
#define OUTPUT_FIELDS unsigned char *panNumber, unsigned char *purchaseAmount, unsigned char *stanNumber, \
    unsigned char *transactionDateTime, unsigned char *cardExpiryDate, unsigned char *transactionRrn, \
    unsigned char *authorizationCode, unsigned char *responseCode, unsigned char *terminalId, unsigned char *schemeId, \
    unsigned char *merchantId, unsigned char *additionalAmount, unsigned char *ecrReferenceNumber, unsigned char *version, \
    char *outResponse, unsigned char *outResponseLength

static speed_t speedOf(int baudRate)
{
    switch (baudRate)
    {
        case 9600: return B9600;
        case 19200: return B19200;
        case 57600: return B57600;
        case 115200: return B115200;
        default: return B38400;
    }
}

/* parity 0/1/2 none/odd/even, stopBits 0/2 one/two, as the caller passes them. */
static int openPort(int port, int baudRate, int parity, int dataBits, int stopBits)
{
    char path[16];
    struct termios tty;
    snprintf(path, sizeof path, "COM%d", port);
    int fd = open(path, O_RDWR | O_NOCTTY);
    if (fd < 0) return -1;
    if (tcgetattr(fd, &tty) == 0)
    {
        cfmakeraw(&tty);
        cfsetspeed(&tty, speedOf(baudRate));
        tty.c_cflag &= ~(CSIZE | PARENB | PARODD | CSTOPB);
        tty.c_cflag |= dataBits == 7 ? CS7 : CS8;
        if (parity) tty.c_cflag |= parity == 1 ? PARENB | PARODD : PARENB;
        if (stopBits == 2) tty.c_cflag |= CSTOPB;
        tcsetattr(fd, TCSANOW, &tty);
    }
    return fd;
}

/* The address and port come as unterminated text: only their leading digits and dots are read. */
static void readText(const unsigned char *from, char *to, int size)
{
    int i = 0;
    while (i < size - 1 && from && (isdigit(from[i]) || from[i] == '.')) { to[i] = (char)from[i]; i++; }
    to[i] = 0;
}

static int connectTo(const unsigned char *ipAddress, const unsigned char *port)
{
    char ip[16], portText[6];
    struct sockaddr_in address = { .sin_family = AF_INET };
    struct pollfd wait;
    int error = 0;
    socklen_t length = sizeof error;
    readText(ipAddress, ip, sizeof ip);
    readText(port, portText, sizeof portText);
    address.sin_port = htons((unsigned short)atoi(portText));
    if (inet_pton(AF_INET, ip, &address.sin_addr) != 1) return -1;
    int fd = socket(AF_INET, SOCK_STREAM, 0);
    if (fd < 0) return -1;
    fcntl(fd, F_SETFL, O_NONBLOCK);
    if (connect(fd, (struct sockaddr *)&address, sizeof address) != 0)
    {
        wait = (struct pollfd){ .fd = fd, .events = POLLOUT };
        if (poll(&wait, 1, ANSWER_TIMEOUT_MS) != 1 || getsockopt(fd, SOL_SOCKET, SO_ERROR, &error, &length) != 0 || error)
        {
            close(fd);
            return -1;
        }
    }
    fcntl(fd, F_SETFL, 0);
    return fd;
}

static int exchange(int fd, const unsigned char *command, const unsigned char *commandLength)
{
    unsigned char answer;
    struct pollfd wait = { .fd = fd, .events = POLLIN };
    if (fd < 0) return NOT_ABLE_TO_OPEN_PORT;
    int sent = write(fd, command, commandLength ? commandLength[0] : 0) >= 0;
    int answered = sent && poll(&wait, 1, ANSWER_TIMEOUT_MS) == 1 && read(fd, &answer, 1) == 1;
    close(fd);
    return answered ? ACKNOWLEDGEMENT_FAILED : NO_RESPONSE_RECEIVED;
}

int api_CheckStatus(int port, int baudRate, int parity, int dataBits, int stopBits,
                    const unsigned char *command, const unsigned char *commandLength)
{
    return exchange(openPort(port, baudRate, parity, dataBits, stopBits), command, commandLength);
}

int api_TCPIPCheckStatus(const unsigned char *ipAddress, const unsigned char *port,
                         const unsigned char *command, const unsigned char *commandLength)
{
    return exchange(connectTo(ipAddress, port), command, commandLength);
}

/* The transaction calls take the output fields after the transaction type; they are left as they are. */
int api_RequestCOMTrxn(int port, int baudRate, int parity, int dataBits, int stopBits,
                       const unsigned char *command, const unsigned char *commandLength, int transactionType, OUTPUT_FIELDS)
{
    return exchange(openPort(port, baudRate, parity, dataBits, stopBits), command, commandLength);
}

int api_RequestTCPIPTrxn(const unsigned char *ipAddress, const unsigned char *port,
                         const unsigned char *command, const unsigned char *commandLength, int transactionType, OUTPUT_FIELDS)
{
    return exchange(connectTo(ipAddress, port), command, commandLength);
}
