/* Stand-in for the CRT-591 card dispenser's native library (CRT_591.dll): a dispenser whose card stacker is empty. */
#include <stdint.h>

#define REPLY_OK 'P'
#define REPLY_FAILED 'N'
#define MOVE_CARD '2'
#define RF_CARD_CONTROL 0x60
#define STATUS '1'

/* Any port opens; the handle only has to be nonzero. */
uint32_t CommOpen(const char *port) { (void)port; return 1; }
int64_t CommOpenWithBaut(const char *port, uint32_t baudrate) { (void)port; (void)baudrate; return 1; }
int32_t CommClose(uint32_t handle) { (void)handle; return 0; }
uint32_t CRT591UOpen(void) { return 1; }
int32_t CRT591UClose(uint32_t handle) { (void)handle; return 0; }

/* The channel holds no card and the stacker none to feed: initialize and status commands succeed and
   report both empty (the sensor status: no card at the front); moving a card and RF card control fail
   with "A0" (stacker empty). */
int32_t ExecuteCommand(uint32_t handle, uint8_t addr, uint8_t cm, uint8_t pm, uint16_t txLen, const uint8_t *tx,
                       uint8_t *replyType, uint8_t *st0, uint8_t *st1, uint8_t *st2, uint16_t *rxLen, uint8_t *rx)
{
    (void)handle; (void)addr; (void)pm; (void)txLen; (void)tx;
    *rxLen = 0;
    if (cm == MOVE_CARD || cm == RF_CARD_CONTROL)
    {
        *replyType = REPLY_FAILED;
        *st1 = 'A';
        *st2 = '0';
        return 0;
    }
    *replyType = REPLY_OK;
    *st0 = '0';
    *st1 = '0';
    *st2 = '0';
    if (cm == STATUS)
    {
        rx[0] = '0';
        *rxLen = 1;
    }
    return 0;
}

int32_t USB_ExeCommand(uint32_t handle, uint8_t addr, uint8_t cm, uint8_t pm, uint16_t txLen, const uint8_t *tx,
                       uint8_t *replyType, uint8_t *st0, uint8_t *st1, uint8_t *st2, uint16_t *rxLen, uint8_t *rx)
{
    return ExecuteCommand(handle, addr, cm, pm, txLen, tx, replyType, st0, st1, st2, rxLen, rx);
}
