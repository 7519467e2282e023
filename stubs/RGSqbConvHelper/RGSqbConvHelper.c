/*
 * STAND-IN for the native RGSqbConvHelper library that 002_SQBConverterGUI calls through
 * DelphiInterop.DoConvertStandalone (the real library can't be had). It does the real work on the
 * .sqb layout that 001_SQBTools reads (documented at the top of 001_SQBTools/src/BackupFileReader.cs,
 * cipher and key derivation in BackupCrypto.cs):
 *   convert == 0: writes the backup stream (.bak) the .sqb wraps (device 0);
 *   convert == 1: writes the file as .sqb 5: the header with the product levels at 517 and 981 set
 *                 to 50, the extent records copied unchanged.
 * Strings are UTF-16 (CharSet.Unicode). Returns 1 on success; on failure writes the reason into
 * error and returns 0 (a partly written output file is removed).
 * Built with gcc against zlib and OpenSSL's libcrypto (see Makefile).
 */
#define _FILE_OFFSET_BITS 64
#include <errno.h>
#include <stdarg.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>
#include <openssl/evp.h>
#include <zlib.h>

#define ERROR_CHARS 4096
#define ITERATIONS 10000
#define RECORD_HEAD 28

enum mode { MODE_NONE, MODE_LEGACY, MODE_PASSWORD, MODE_STRONG, MODE_SALTED, MODE_SALTED_STRONG };

struct header {
    uint8_t bytes[1024];
    int length;          /* 1024 (4.x and later) or 512 (3.x) */
    enum mode mode;
    uint8_t key[32];
    int key_length;
    uint8_t counter[16]; /* start counter of every extent in the unsalted modes */
    int devices;
};

/* UTF-16 -> UTF-8, malloc'ed; NULL stays NULL. */
static char *to_utf8(const uint16_t *s)
{
    size_t n = 0, i, o = 0;
    char *r;
    if (!s) return NULL;
    while (s[n]) n++;
    r = malloc(n * 3 + 1);
    for (i = 0; i < n; i++) {
        uint32_t c = s[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < n && s[i + 1] >= 0xDC00 && s[i + 1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (s[++i] - 0xDC00);
        if (c < 0x80) r[o++] = (char)c;
        else if (c < 0x800) { r[o++] = 0xC0 | (c >> 6); r[o++] = 0x80 | (c & 0x3F); }
        else if (c < 0x10000) { r[o++] = 0xE0 | (c >> 12); r[o++] = 0x80 | ((c >> 6) & 0x3F); r[o++] = 0x80 | (c & 0x3F); }
        else { r[o++] = 0xF0 | (c >> 18); r[o++] = 0x80 | ((c >> 12) & 0x3F); r[o++] = 0x80 | ((c >> 6) & 0x3F); r[o++] = 0x80 | (c & 0x3F); }
    }
    r[o] = 0;
    return r;
}

/* Formats a UTF-8 message into the UTF-16 error buffer. */
static int fail(uint16_t *error, const char *format, ...)
{
    char text[ERROR_CHARS];
    const unsigned char *p = (const unsigned char *)text;
    int o = 0;
    va_list args;
    va_start(args, format);
    vsnprintf(text, sizeof text, format, args);
    va_end(args);
    if (!error) return 0;
    while (*p && o < ERROR_CHARS - 2) {
        uint32_t c = *p++;
        if (c >= 0xF0 && p[0] && p[1] && p[2]) { c = ((c & 7) << 18) | ((p[0] & 0x3F) << 12) | ((p[1] & 0x3F) << 6) | (p[2] & 0x3F); p += 3; }
        else if (c >= 0xE0 && p[0] && p[1]) { c = ((c & 0xF) << 12) | ((p[0] & 0x3F) << 6) | (p[1] & 0x3F); p += 2; }
        else if (c >= 0xC0 && p[0]) { c = ((c & 0x1F) << 6) | (p[0] & 0x3F); p += 1; }
        if (c >= 0x10000) { error[o++] = 0xD800 + ((c - 0x10000) >> 10); error[o++] = 0xDC00 + ((c - 0x10000) & 0x3FF); }
        else error[o++] = (uint16_t)c;
    }
    error[o] = 0;
    return 0;
}

/* Length-prefixed ASCII string at offset (HeaderBase.ReadString), compared to text. */
static int string_is(const uint8_t *b, int size, int offset, const char *text)
{
    int n = (int)strlen(text);
    return b[offset] == n && offset + 1 + n <= size && memcmp(b + offset + 1, text, n) == 0;
}

/* The string at 0 equals the one at 507 (TvdiHeader(4).IsDecrypted). */
static int strings_match(const uint8_t *b, int size)
{
    int n = b[0];
    if (n > size - 508) n = size - 508;
    return b[0] == b[507] && memcmp(b + 1, b + 508, n) == 0;
}

/* AES-CTR over buf in place (BackupCrypto.DecryptSegment). */
static int ctr(uint8_t *buf, int len, const uint8_t *key, int key_length, const uint8_t *iv)
{
    EVP_CIPHER_CTX *ctx = EVP_CIPHER_CTX_new();
    int out = 0, ok;
    ok = ctx && EVP_EncryptInit_ex(ctx, key_length == 32 ? EVP_aes_256_ctr() : EVP_aes_128_ctr(), NULL, key, iv)
        && (len == 0 || EVP_EncryptUpdate(ctx, buf, &out, buf, len));
    EVP_CIPHER_CTX_free(ctx);
    return ok;
}

/* PBKDF2-HMAC-SHA1 over the password's UTF-16LE bytes (BackupCrypto.DeriveKeys). */
static void derive(const uint16_t *password, const uint8_t *salt, struct header *h)
{
    static const uint8_t zero_salt[16];
    uint8_t derived[48];
    uint8_t *bytes;
    size_t n = 0, i;
    while (password && password[n]) n++;
    bytes = malloc(n * 2 + 1);
    for (i = 0; i < n; i++) { bytes[2 * i] = password[i] & 0xFF; bytes[2 * i + 1] = password[i] >> 8; }
    h->key_length = (h->mode == MODE_STRONG || h->mode == MODE_SALTED_STRONG) ? 32 : 16;
    PKCS5_PBKDF2_HMAC_SHA1((const char *)bytes, (int)(n * 2), salt ? salt : zero_salt, 16, ITERATIONS,
                           h->key_length + 16, derived);
    free(bytes);
    memcpy(h->key, derived, h->key_length);
    memcpy(h->counter, derived + h->key_length, 16);
}

/* Tries the encryption modes in TvdiHeader(4).Open's order; 1 when one opens the header. */
static int open_header(const uint8_t *raw, int size, const uint16_t *password, struct header *h)
{
    static const enum mode modes4[] = { MODE_NONE, MODE_PASSWORD, MODE_STRONG, MODE_SALTED, MODE_SALTED_STRONG };
    static const enum mode modes3[] = { MODE_NONE, MODE_LEGACY };
    const enum mode *modes;
    int count, version, i;
    if (size >= 1024 && (string_is(raw, size, 507, "SSBE") || string_is(raw, size, 507, "SSBF"))
        && string_is(raw, size, 512, "SQB4") && string_is(raw, size, 1019, "SQB4")) {
        h->length = 1024; modes = modes4; count = 5; version = 4;
    } else if (size >= 512 && string_is(raw, size, 507, "SSBE")) {
        h->length = 512; modes = modes3; count = 2; version = 2;
    } else {
        return -1;
    }
    for (i = 0; i < count; i++) {
        uint8_t zero[16] = { 0 }, seed[16] = { 0xFF, 1 }, default_seed[16] = { 0xFF };
        memcpy(h->bytes, raw, h->length);
        h->mode = modes[i];
        if (h->mode == MODE_LEGACY || h->mode == MODE_PASSWORD || h->mode == MODE_STRONG) {
            derive(password, NULL, h);
            ctr(h->bytes, 506, h->key, h->key_length, zero);
            if (h->mode != MODE_LEGACY) ctr(h->bytes + 518, 258, h->key, h->key_length, zero);
        } else if (h->mode == MODE_SALTED || h->mode == MODE_SALTED_STRONG) {
            derive(password, raw + 983, h);
            ctr(h->bytes, 506, h->key, h->key_length, seed);
            ctr(h->bytes + 518, 258, h->key, h->key_length, default_seed);
        }
        if (h->bytes[5] == version && strings_match(h->bytes, h->length)) {
            h->devices = (h->length == 1024 && h->bytes[1017] > 0) ? h->bytes[1017] : 1;
            return 1;
        }
    }
    return 0;
}

static int32_t i32(const uint8_t *b) { return (int32_t)(b[0] | b[1] << 8 | b[2] << 16 | (uint32_t)b[3] << 24); }
static int64_t i64(const uint8_t *b) { return (int64_t)((uint64_t)(uint32_t)i32(b) | (uint64_t)(uint32_t)i32(b + 4) << 32); }

/* Reads the extent records after the header; writes them to out (sqb5) or their plain bytes (bak). */
static int copy_extents(FILE *in, FILE *out, const struct header *h, int to_sqb, const char *name, uint16_t *error)
{
    uint8_t head[RECORD_HEAD];
    int64_t offset = h->length, size;
    fseeko(in, 0, SEEK_END);
    size = ftello(in);
    while (offset < size) {
        int32_t device, exposed, stored, flags;
        int64_t start;
        uint8_t *data;
        fseeko(in, offset, SEEK_SET);
        if (fread(head, 1, RECORD_HEAD, in) != RECORD_HEAD || memcmp(head, "SQBX", 4) != 0)
            return fail(error, "'%s' is damaged: bad extent record at offset %lld.", name, (long long)offset);
        device = i32(head + 4); start = i64(head + 8); exposed = i32(head + 16); stored = i32(head + 20); flags = i32(head + 24);
        if (device < 0 || device >= h->devices || start < 0 || exposed < 0 || stored < 0
            || (!(flags & 1) && stored != exposed) || offset + RECORD_HEAD + stored > size)
            return fail(error, "'%s' is damaged: bad extent record at offset %lld.", name, (long long)offset);
        data = malloc(stored ? stored : 1);
        if (fread(data, 1, stored, in) != (size_t)stored) {
            free(data);
            return fail(error, "Cannot read '%s': %s.", name, strerror(errno));
        }
        if (to_sqb) {
            if (fwrite(head, 1, RECORD_HEAD, out) != RECORD_HEAD || fwrite(data, 1, stored, out) != (size_t)stored) {
                free(data);
                return fail(error, "Cannot write the output file: %s.", strerror(errno));
            }
        } else if (device == 0) {
            uint8_t *plain = data;
            if (h->mode != MODE_NONE) {
                uint8_t iv[16] = { 0 };
                int i;
                if (h->mode == MODE_SALTED || h->mode == MODE_SALTED_STRONG) {
                    for (i = 0; i < 4; i++) iv[i] = (uint8_t)(device >> (24 - 8 * i));
                    for (i = 0; i < 8; i++) iv[4 + i] = (uint8_t)(start >> (56 - 8 * i));
                } else {
                    memcpy(iv, h->counter, 16);
                }
                ctr(data, stored, h->key, h->key_length, iv);
            }
            if (flags & 1) {
                uLongf length = (uLongf)exposed;
                int rc;
                plain = malloc(exposed ? exposed : 1);
                rc = uncompress(plain, &length, data, (uLong)stored);
                if (rc != Z_OK || length != (uLongf)exposed) {
                    free(plain); free(data);
                    return fail(error, "'%s' is damaged: the extent at offset %lld does not decompress (zlib %d).", name, (long long)offset, rc);
                }
            }
            if (fseeko(out, start, SEEK_SET) != 0 || fwrite(plain, 1, exposed, out) != (size_t)exposed) {
                if (plain != data) free(plain);
                free(data);
                return fail(error, "Cannot write the output file: %s.", strerror(errno));
            }
            if (plain != data) free(plain);
        }
        free(data);
        offset += RECORD_HEAD + stored;
    }
    return 1;
}

static int convert_file(const char *in_name, const char *out_name, const uint16_t *password, uint16_t *error, int overwrite, int to_sqb)
{
    struct stat in_stat, out_stat;
    uint8_t raw[1024];
    struct header h;
    size_t got;
    FILE *in, *out;
    int opened, ok;
    if (!in_name || !*in_name || !out_name || !*out_name)
        return fail(error, "No input or output file name was given.");
    if (stat(in_name, &in_stat) != 0)
        return fail(error, "The file '%s' does not exist.", in_name);
    if (stat(out_name, &out_stat) == 0) {
        if (out_stat.st_dev == in_stat.st_dev && out_stat.st_ino == in_stat.st_ino)
            return fail(error, "The output file '%s' is the input file.", out_name);
        if (!overwrite)
            return fail(error, "The output file '%s' already exists.", out_name);
    }
    in = fopen(in_name, "rb");
    if (!in)
        return fail(error, "Cannot open '%s': %s.", in_name, strerror(errno));
    got = fread(raw, 1, sizeof raw, in);
    opened = open_header(raw, (int)got, password, &h);
    if (opened < 0) {
        fclose(in);
        return fail(error, "'%s' is not a .sqb backup file of a known version.", in_name);
    }
    if (h.length == 1024 && raw[981] > 60) {
        fclose(in);
        return fail(error, "'%s' was written by a newer version (%d.%d).", in_name, raw[981] / 10, raw[981] % 10);
    }
    if (opened == 0) {
        fclose(in);
        return fail(error, "The password for '%s' is wrong.", in_name);
    }
    if (to_sqb && h.length != 1024) {
        fclose(in);
        return fail(error, "'%s' is a 3.x .sqb file; only 4.x files and later convert to .sqb 5.", in_name);
    }
    if (!to_sqb && h.devices > 1 && h.bytes[1016]) {
        fclose(in);
        return fail(error, "'%s' holds %d backup devices; they can't be written to one .bak file.", in_name, h.devices);
    }
    out = fopen(out_name, "wb");
    if (!out) {
        fclose(in);
        return fail(error, "Cannot create '%s': %s.", out_name, strerror(errno));
    }
    ok = 1;
    if (to_sqb) {
        raw[517] = 50;
        raw[981] = 50;
        if (fwrite(raw, 1, 1024, out) != 1024)
            ok = fail(error, "Cannot write '%s': %s.", out_name, strerror(errno));
    }
    if (ok)
        ok = copy_extents(in, out, &h, to_sqb, in_name, error);
    fclose(in);
    if (fclose(out) != 0 && ok)
        ok = fail(error, "Cannot write '%s': %s.", out_name, strerror(errno));
    if (!ok)
        remove(out_name);
    return ok;
}

int32_t DoConvertStandalone(const uint16_t *filename, const uint16_t *outfile, const uint16_t *password,
                            uint16_t *error, int32_t overwrite, int32_t convert)
{
    char *in_name = to_utf8(filename), *out_name = to_utf8(outfile);
    int ok;
    if (error) error[0] = 0;
    ok = convert_file(in_name, out_name, password, error, overwrite, convert);
    free(in_name);
    free(out_name);
    return ok;
}
