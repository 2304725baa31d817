/*
 * Stand-in for the J2534 pass-thru driver that WrapperClickJ2534.cs imports as
 * "C:\Program Files (x86)\GODIAG\GODIAG J2534 Driver\GODIAG_PT32.dll"; 001_CanMonitor's
 * App.config maps that name to this library (libj2534bus.so) with a Mono <dllmap>.
 *
 * It is one adapter on one CAN bus. The bus carries frames from three nodes, made from the
 * adapter's clock: 0x7E8 (03 41 0D speed) every 100 ms, 0x123 (counter, time, checksum) and the
 * 29-bit 0x18DAF110 (04 41 0C rpm) every 200 ms. A written frame is looped back with RxStatus
 * TX_MSG_TYPE, and a single-frame request to 0x7DF/0x7E0 (0x18DB33F1/0x18DA10F1) is answered
 * from 0x7E8 (0x18DAF110) 10 ms later. Every frame reaches the host buffer 3 ms after its bus
 * time, so a CLEAR_RX_BUFFER does not drop what is still on its way. A frame is received when
 * its first bytes match a pass filter and no block filter ((data & mask) == (pattern & mask)),
 * so nothing is received before a pass filter is set. Pointers arrive as 32-bit values, as the
 * wrapper passes them (it must run with the low-memory preload, lowmem.c).
 */
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>
#include <pthread.h>

#define P(x) ((void *)(uintptr_t)(x))
#define CAN 5
#define CAN_29BIT_ID 0x100
#define TX_MSG_TYPE 0x1
#define LATENCY_US 3000
#define MAXQ 512
#define MAXF 10

enum { NOERROR = 0, ERR_NOT_SUPPORTED = 1, ERR_INVALID_CHANNEL_ID = 2, ERR_INVALID_PROTOCOL_ID = 3,
       ERR_NULL_PARAMETER = 4, ERR_INVALID_FLAGS = 6, ERR_TIMEOUT = 9, ERR_INVALID_MSG = 0xA,
       ERR_EXCEEDED_LIMIT = 0xC, ERR_DEVICE_IN_USE = 0xE, ERR_INVALID_IOCTL_ID = 0xF,
       ERR_BUFFER_EMPTY = 0x10, ERR_CHANNEL_IN_USE = 0x14, ERR_MSG_PROTOCOL_ID = 0x15,
       ERR_INVALID_BAUDRATE = 0x19, ERR_INVALID_DEVICE_ID = 0x1A };

typedef struct {
    uint32_t ProtocolID, RxStatus, TxFlags, Timestamp, DataSize, ExtraDataIndex;
    uint8_t Data[4128];
} PASSTHRU_MSG;
typedef struct { uint32_t Parameter, Value; } SCONFIG;
typedef struct { uint32_t NumOfParams, ConfigPtr; } SCONFIG_LIST;

typedef struct { uint64_t due, bus; uint32_t rx, n; uint8_t b[12]; } frame;
typedef struct { uint32_t type, n; uint8_t mask[12], pat[12]; } filter;

static pthread_mutex_t mu = PTHREAD_MUTEX_INITIALIZER;
static int dev_open, chan_open;
static uint32_t baud, loopback = 1;
static uint64_t t0, gen_us, bus_free;
static frame q[MAXQ];
static int nq;
static filter filt[MAXF];

/* Microseconds since PassThruOpen: the bus time and the Timestamp of every frame. */
static uint64_t clock_us(void)
{
    struct timespec ts;
    clock_gettime(CLOCK_MONOTONIC, &ts);
    return (uint64_t)ts.tv_sec * 1000000 + ts.tv_nsec / 1000 - t0;
}

static void sleep_us(uint64_t us)
{
    struct timespec ts = { us / 1000000, (us % 1000000) * 1000 };
    nanosleep(&ts, NULL);
}

static int accepted(const frame *f)
{
    int pass = 0;
    for (int i = 0; i < MAXF; i++) {
        int match = filt[i].type && filt[i].n <= f->n;
        for (uint32_t j = 0; match && j < filt[i].n; j++)
            match = (f->b[j] & filt[i].mask[j]) == (filt[i].pat[j] & filt[i].mask[j]);
        if (match && filt[i].type == 2)
            return 0;
        pass |= match;
    }
    return pass;
}

/* Puts a frame seen on the bus at time bus into the host queue, kept in order of arrival. */
static void deliver(uint64_t bus, uint32_t rx, uint32_t id, const uint8_t *d, uint32_t n)
{
    frame f = { bus + LATENCY_US, bus, rx | (id > 0x7FF ? CAN_29BIT_ID : 0), n + 4,
                { id >> 24, id >> 16, id >> 8, id } };
    memcpy(f.b + 4, d, n);
    if (!accepted(&f))
        return;
    if (nq == MAXQ)
        memmove(q, q + 1, --nq * sizeof(frame));
    int i = nq++;
    for (; i > 0 && q[i - 1].due > f.due; i--)
        q[i] = q[i - 1];
    q[i] = f;
}

/* The other nodes: one 50 ms tick at a time, up to the bus time now. */
static void generate(uint64_t now)
{
    if (now > gen_us + 1000000)
        gen_us = now - 1000000;
    for (; gen_us <= now; gen_us += 50000) {
        uint32_t tick = gen_us / 50000, ms = gen_us / 1000, rpm = (800 + ms / 10 % 3000) * 4;
        uint8_t d[8] = { tick, ms >> 24, ms >> 16, ms >> 8, ms, 0, 0, 0 };
        if (tick % 2 == 0) {
            uint8_t s[4] = { 3, 0x41, 0x0D, ms / 100 % 256 };
            deliver(gen_us, 0, 0x7E8, s, 4);
        } else if (tick % 4 == 1) {
            for (int i = 0; i < 7; i++)
                d[7] ^= d[i];
            deliver(gen_us, 0, 0x123, d, 8);
        } else {
            uint8_t r[5] = { 4, 0x41, 0x0C, rpm >> 8, rpm };
            deliver(gen_us, 0, 0x18DAF110, r, 5);
        }
    }
}

/* An ECU's answer to a single-frame request: service 01 gives the PID and a value from the
 * clock, any other service a negative response (7F, service, 11 = not supported). */
static void answer(uint64_t bus, uint32_t id, const uint8_t *d, uint32_t n)
{
    uint32_t to = id == 0x7DF || id == 0x7E0 ? 0x7E8 : id == 0x18DB33F1 || id == 0x18DA10F1 ? 0x18DAF110 : 0;
    if (!to || n < 2 || d[0] < 1 || d[0] > n - 1)
        return;
    uint8_t r[4] = { 3, 0x7F, d[1], 0x11 };
    if (d[1] == 0x01 && d[0] >= 2) {
        r[1] = 0x41;
        r[2] = d[2];
        r[3] = (bus / 1000 / 100 + d[2]) % 256;
    }
    deliver(bus + 10000, 0, to, r, 4);
}

static uint32_t check_channel(uint32_t ChannelID)
{
    if (!dev_open)
        return ERR_INVALID_DEVICE_ID;
    return chan_open && ChannelID == CAN ? NOERROR : ERR_INVALID_CHANNEL_ID;
}

uint32_t PassThruOpen(void *pName, uint32_t pDeviceID)
{
    (void)pName;
    if (!pDeviceID)
        return ERR_NULL_PARAMETER;
    pthread_mutex_lock(&mu);
    uint32_t r = dev_open ? ERR_DEVICE_IN_USE : NOERROR;
    if (!r) {
        t0 = 0;
        t0 = clock_us();
        dev_open = 1;
        *(uint32_t *)P(pDeviceID) = 1;
    }
    pthread_mutex_unlock(&mu);
    return r;
}

uint32_t PassThruClose(uint32_t DeviceID)
{
    pthread_mutex_lock(&mu);
    uint32_t r = dev_open && DeviceID == 1 ? NOERROR : ERR_INVALID_DEVICE_ID;
    if (!r)
        dev_open = chan_open = 0;
    pthread_mutex_unlock(&mu);
    return r;
}

static int valid_baud(uint32_t b)
{
    return b == 125000 || b == 250000 || b == 500000 || b == 1000000;
}

uint32_t PassThruConnect(uint32_t DeviceID, uint32_t ProtocolID, uint32_t Flags, uint32_t BaudRate, uint32_t pChannelID)
{
    (void)Flags;
    if (!pChannelID)
        return ERR_NULL_PARAMETER;
    pthread_mutex_lock(&mu);
    uint32_t r = !dev_open || DeviceID != 1 ? ERR_INVALID_DEVICE_ID
               : ProtocolID < 1 || ProtocolID > 0xA ? ERR_INVALID_PROTOCOL_ID
               : ProtocolID != CAN ? ERR_NOT_SUPPORTED
               : !valid_baud(BaudRate) ? ERR_INVALID_BAUDRATE
               : chan_open ? ERR_CHANNEL_IN_USE : NOERROR;
    if (!r) {
        chan_open = 1;
        baud = BaudRate;
        nq = 0;
        memset(filt, 0, sizeof filt);
        gen_us = bus_free = clock_us();
        *(uint32_t *)P(pChannelID) = ProtocolID;
    }
    pthread_mutex_unlock(&mu);
    return r;
}

uint32_t PassThruDisconnect(uint32_t ChannelID)
{
    pthread_mutex_lock(&mu);
    uint32_t r = check_channel(ChannelID);
    if (!r)
        chan_open = 0;
    pthread_mutex_unlock(&mu);
    return r;
}

uint32_t PassThruReadMsgs(uint32_t ChannelID, uint32_t pMsg, uint32_t pNumMsgs, uint32_t Timeout)
{
    if (!pMsg || !pNumMsgs)
        return ERR_NULL_PARAMETER;
    uint32_t want = *(uint32_t *)P(pNumMsgs), got = 0, r;
    PASSTHRU_MSG *m = P(pMsg);
    uint64_t end = clock_us() + Timeout * 1000ULL;
    for (;;) {
        pthread_mutex_lock(&mu);
        r = check_channel(ChannelID);
        if (!r) {
            uint64_t now = clock_us();
            generate(now);
            int k = 0;
            for (; k < nq && got < want && q[k].due <= now; k++, got++) {
                memset(&m[got], 0, sizeof *m);
                m[got].ProtocolID = CAN;
                m[got].RxStatus = q[k].rx;
                m[got].Timestamp = (uint32_t)q[k].bus;
                m[got].DataSize = m[got].ExtraDataIndex = q[k].n;
                memcpy(m[got].Data, q[k].b, q[k].n);
            }
            memmove(q, q + k, (nq -= k) * sizeof(frame));
        }
        pthread_mutex_unlock(&mu);
        if (r || got == want || clock_us() >= end)
            break;
        sleep_us(2000);
    }
    *(uint32_t *)P(pNumMsgs) = got;
    return r ? r : got == 0 ? ERR_BUFFER_EMPTY : got < want && Timeout ? ERR_TIMEOUT : NOERROR;
}

uint32_t PassThruWriteMsgs(uint32_t ChannelID, uint32_t pMsg, uint32_t pNumMsgs, uint32_t Timeout)
{
    if (!pMsg || !pNumMsgs)
        return ERR_NULL_PARAMETER;
    uint32_t want = *(uint32_t *)P(pNumMsgs), sent = 0, r;
    const PASSTHRU_MSG *m = P(pMsg);
    uint64_t start = clock_us();
    pthread_mutex_lock(&mu);
    r = check_channel(ChannelID);
    for (; !r && sent < want; sent++) {
        const uint8_t *b = m[sent].Data;
        uint32_t n = m[sent].DataSize, id = (uint32_t)b[0] << 24 | b[1] << 16 | b[2] << 8 | b[3];
        if (m[sent].ProtocolID != CAN) {
            r = ERR_MSG_PROTOCOL_ID;
            break;
        }
        if (n < 4 || n > 12 || id > 0x1FFFFFFF) {
            r = ERR_INVALID_MSG;
            break;
        }
        uint32_t x29 = m[sent].TxFlags & CAN_29BIT_ID || id > 0x7FF ? CAN_29BIT_ID : 0;
        /* Frame length in bits without stuffing: 47 + 8 per byte, 20 more for a 29-bit ID. */
        uint64_t now = clock_us(), end = (bus_free > now ? bus_free : now) + (47 + 8 * (n - 4) + (x29 ? 20 : 0)) * 1000000ULL / baud;
        if (Timeout && end > start + Timeout * 1000ULL) {
            r = ERR_TIMEOUT;
            break;
        }
        generate(now);
        bus_free = end;
        if (loopback)
            deliver(end, TX_MSG_TYPE | x29, id, b + 4, n - 4);
        answer(end, id, b + 4, n - 4);
    }
    uint64_t done = bus_free;
    pthread_mutex_unlock(&mu);
    if (Timeout && done > clock_us())
        sleep_us(done - clock_us());
    *(uint32_t *)P(pNumMsgs) = sent;
    return r;
}

uint32_t PassThruStartMsgFilter(uint32_t ChannelID, uint32_t FilterType, uint32_t pMaskMsg, uint32_t pPatternMsg, uint32_t pFlowControlMsg, uint32_t pFilterID)
{
    (void)pFlowControlMsg;
    if (!pMaskMsg || !pPatternMsg || !pFilterID)
        return ERR_NULL_PARAMETER;
    const PASSTHRU_MSG *mask = P(pMaskMsg), *pat = P(pPatternMsg);
    pthread_mutex_lock(&mu);
    uint32_t r = check_channel(ChannelID), i = 0;
    if (!r)
        r = FilterType == 3 ? ERR_NOT_SUPPORTED : FilterType != 1 && FilterType != 2 ? ERR_INVALID_FLAGS
          : mask->ProtocolID != CAN || pat->ProtocolID != CAN ? ERR_MSG_PROTOCOL_ID
          : mask->DataSize != pat->DataSize || mask->DataSize == 0 || mask->DataSize > 12 ? ERR_INVALID_MSG : NOERROR;
    if (!r)
        generate(clock_us()); /* frames up to now meet the filters as they were */
    while (!r && i < MAXF && filt[i].type)
        i++;
    if (!r && i == MAXF)
        r = ERR_EXCEEDED_LIMIT;
    if (!r) {
        filt[i].type = FilterType;
        filt[i].n = mask->DataSize;
        memcpy(filt[i].mask, mask->Data, mask->DataSize);
        memcpy(filt[i].pat, pat->Data, pat->DataSize);
        *(uint32_t *)P(pFilterID) = i;
    }
    pthread_mutex_unlock(&mu);
    return r;
}

uint32_t PassThruReadVersion(uint32_t DeviceID, uint32_t pFirmwareVersion, uint32_t pDllVersion, uint32_t pApiVersion)
{
    if (!pFirmwareVersion || !pDllVersion || !pApiVersion)
        return ERR_NULL_PARAMETER;
    pthread_mutex_lock(&mu);
    uint32_t r = dev_open && DeviceID == 1 ? NOERROR : ERR_INVALID_DEVICE_ID;
    if (!r) {
        snprintf(P(pFirmwareVersion), 80, "CAN bus stand-in, up %llu s", (unsigned long long)(clock_us() / 1000000));
        snprintf(P(pDllVersion), 80, "libj2534bus built %s", __DATE__);
        snprintf(P(pApiVersion), 80, "04.04");
    }
    pthread_mutex_unlock(&mu);
    return r;
}

uint32_t PassThruIoctl(uint32_t ChannelID, uint32_t IoctlID, uint32_t pInput, uint32_t pOutput)
{
    pthread_mutex_lock(&mu);
    uint32_t r = IoctlID == 3 ? (dev_open && ChannelID == 1 ? NOERROR : ERR_INVALID_DEVICE_ID) : check_channel(ChannelID);
    uint64_t now = clock_us();
    if (!r && chan_open)
        generate(now);
    if (!r && IoctlID == 8) { /* CLEAR_RX_BUFFER: what has reached the host so far */
        int k = 0;
        while (k < nq && q[k].due <= now)
            k++;
        memmove(q, q + k, (nq -= k) * sizeof(frame));
    } else if (!r && IoctlID == 0xA) { /* CLEAR_MSG_FILTERS */
        memset(filt, 0, sizeof filt);
    } else if (!r && (IoctlID == 1 || IoctlID == 2)) { /* GET_CONFIG, SET_CONFIG: DATA_RATE, LOOPBACK */
        const SCONFIG_LIST *l = P(pInput);
        for (uint32_t i = 0; !r && l && i < l->NumOfParams; i++) {
            SCONFIG *c = (SCONFIG *)P(l->ConfigPtr) + i;
            uint32_t *v = c->Parameter == 1 ? &baud : c->Parameter == 3 ? &loopback : NULL;
            if (!v)
                r = ERR_NOT_SUPPORTED;
            else if (IoctlID == 1)
                c->Value = *v;
            else if (c->Parameter == 1 && !valid_baud(c->Value))
                r = ERR_INVALID_BAUDRATE;
            else
                *v = c->Parameter == 3 ? c->Value != 0 : c->Value;
        }
        if (!l)
            r = ERR_NULL_PARAMETER;
    } else if (!r && IoctlID == 3) { /* READ_VBATT in mV: charging voltage that ripples with the clock */
        if (pOutput)
            *(uint32_t *)P(pOutput) = 13800 + now / 1000 % 200;
        else
            r = ERR_NULL_PARAMETER;
    } else if (!r && IoctlID != 7 && IoctlID != 9 && IoctlID != 0xB) {
        /* CLEAR_TX_BUFFER, CLEAR_PERIODIC_MSGS and CLEAR_FUNCT_MSG_LOOKUP_TABLE find nothing to
         * clear: frames are on the bus when WriteMsgs returns, and neither list is kept. */
        r = ERR_INVALID_IOCTL_ID;
    }
    pthread_mutex_unlock(&mu);
    return r;
}
