/* Stand-in for the CRT-591 card dispenser's native library (CRT_591.dll). Opening the port loads the card
   stacker with CRT591_STANDIN_CARDS cards (none when unset) and empties the card channel and the error
   card bin. A card held at the front is taken by the customer after CRT591_STANDIN_PICKUP_READS sensor
   reads (never when unset). Replies carry the channel, stacker and bin status computed from this state. */
#include <stdint.h>
#include <stdlib.h>

#define REPLY_OK 'P'
#define REPLY_FAILED 'N'
#define INITIALIZE '0'
#define STATUS '1'
#define MOVE_CARD '2'
#define RF_CARD_CONTROL 0x60
#define TO_BIN '1'
#define SENSOR_STATUS '1'
#define FRONT_HOLDING '1'
#define RF_POSITION '2'
#define ERROR_BIN '9'
#define CARD_STARTUP '0'
#define CARD_DOWN_POWER '1'

#define FEW_CARDS 5      /* stacker at or below this count reports "few cards" */
#define BIN_CAPACITY 20  /* error card bin full; almost full from BIN_CAPACITY - 5 */

enum channel { NO_CARD = '0', AT_FRONT = '1', AT_RF = '2' };

static int stacker, bin, fed, pickupReads, readsAtFront;
static char channel = NO_CARD;

static int readEnv(const char *name, int unset)
{
    const char *value = getenv(name);
    return value && *value ? atoi(value) : unset;
}

static void openDevice(void)
{
    stacker = readEnv("CRT591_STANDIN_CARDS", 0);
    pickupReads = readEnv("CRT591_STANDIN_PICKUP_READS", -1);
    bin = fed = readsAtFront = 0;
    channel = NO_CARD;
}

uint32_t CommOpen(const char *port) { (void)port; openDevice(); return 1; }
int64_t CommOpenWithBaut(const char *port, uint32_t baudrate) { (void)port; (void)baudrate; openDevice(); return 1; }
int32_t CommClose(uint32_t handle) { (void)handle; return 0; }
uint32_t CRT591UOpen(void) { openDevice(); return 1; }
int32_t CRT591UClose(uint32_t handle) { (void)handle; return 0; }

static int fail(uint8_t *replyType, uint8_t *st1, uint8_t *st2, const char *code)
{
    *replyType = REPLY_FAILED;
    *st1 = (uint8_t)code[0];
    *st2 = (uint8_t)code[1];
    return 0;
}

/* A move with no card in the channel feeds the next one from the stacker; "A0" when it is empty. */
static const char *moveCard(uint8_t pm)
{
    if (pm != FRONT_HOLDING && pm != RF_POSITION && pm != ERROR_BIN) return "01";
    if (pm == ERROR_BIN && bin >= BIN_CAPACITY) return "A1";
    if (channel == NO_CARD)
    {
        if (stacker == 0) return "A0";
        stacker--;
        fed++;
    }
    if (pm == ERROR_BIN)
    {
        bin++;
        channel = NO_CARD;
    }
    else
    {
        channel = pm == FRONT_HOLDING ? AT_FRONT : AT_RF;
        readsAtFront = 0;
    }
    return 0;
}

int32_t ExecuteCommand(uint32_t handle, uint8_t addr, uint8_t cm, uint8_t pm, uint16_t txLen, const uint8_t *tx,
                       uint8_t *replyType, uint8_t *st0, uint8_t *st1, uint8_t *st2, uint16_t *rxLen, uint8_t *rx)
{
    const char *error = 0;
    (void)handle; (void)addr; (void)txLen; (void)tx;
    *rxLen = 0;
    *st0 = (uint8_t)channel;

    if (cm == INITIALIZE)
    {
        if (pm == TO_BIN && channel != NO_CARD) error = moveCard(ERROR_BIN);
    }
    else if (cm == STATUS)
    {
        if (pm == SENSOR_STATUS && channel == AT_FRONT && pickupReads >= 0 && ++readsAtFront > pickupReads)
            channel = NO_CARD;
        rx[0] = channel == AT_FRONT ? '1' : '0';
        *rxLen = 1;
    }
    else if (cm == MOVE_CARD)
    {
        error = moveCard(pm);
    }
    else if (cm == RF_CARD_CONTROL)
    {
        if (channel != AT_RF) error = "65";
        else if (pm != CARD_STARTUP && pm != CARD_DOWN_POWER) error = "01";
        else if (pm == CARD_STARTUP)
        {
            /* MIFARE card: type, ATQA (2 bytes), UID length, UID, SAK; the UID counts the cards fed. */
            uint8_t card[] = { 'M', 0x00, 0x04, 4, 0x04, 0xA1, (uint8_t)(fed >> 8), (uint8_t)fed, 0x08 };
            for (unsigned i = 0; i < sizeof card; i++) rx[i] = card[i];
            *rxLen = sizeof card;
        }
    }
    else error = "00";

    *st0 = (uint8_t)channel;
    if (error) return fail(replyType, st1, st2, error);
    *replyType = REPLY_OK;
    *st1 = stacker == 0 ? '0' : stacker <= FEW_CARDS ? '1' : '2';
    *st2 = bin >= BIN_CAPACITY ? '2' : bin >= BIN_CAPACITY - 5 ? '1' : '0';
    return 0;
}

int32_t USB_ExeCommand(uint32_t handle, uint8_t addr, uint8_t cm, uint8_t pm, uint16_t txLen, const uint8_t *tx,
                       uint8_t *replyType, uint8_t *st0, uint8_t *st1, uint8_t *st2, uint16_t *rxLen, uint8_t *rx)
{
    return ExecuteCommand(handle, addr, cm, pm, txLen, tx, replyType, st0, st1, st2, rxLen, rx);
}
