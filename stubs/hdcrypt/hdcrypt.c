/* Stand-in for the maker's native encryption library hdcrypt.dll, which 002_Crypt reaches through
 * DllImport("hdcrypt.dll") and which can't be had. It exports the functions 002_Crypt declares,
 * with the struct layouts of 002_Crypt/src/Structs, and does the work with OpenSSL's libcrypto:
 * - content keys: random AES/HMAC keys (hdcrypt_key);
 * - user key pair: X25519; exported as scrypt(password) + AES-256-GCM (66 bytes);
 * - container keys: wrapped for the key pair (ephemeral X25519 + AES-256-GCM, random name as AAD);
 * - file/folder keys: wrapped under the parent key with AES-256-GCM, the plain name as AAD;
 * - names: deterministic SIV (HMAC-SHA256 tag as AES-256-CTR IV), base32, ".0.d"; a name that
 *   does not fit in 210 characters keeps its tail in 115 bytes of overflow data;
 * - content: 4096-byte crypt blocks of a 32-byte header (16-byte IV, 16-byte HMAC tag over key
 *   nonce, block index, IV and ciphertext) and up to 4064 AES-256-CTR encrypted plain bytes. */
#include <openssl/evp.h>
#include <openssl/rand.h>
#include <openssl/crypto.h>
#include <stdint.h>
#include <string.h>
#include <strings.h>

#define API __attribute__((visibility("default")))
enum { OK = 0, E_NULL = -1002, E_PARAM = -1003, E_BUFSIZE = -1004, E_OPENSSL = -1005,
       E_ENCODING = -1006, E_KF_FORMAT = -1007, E_KF_DECRYPT = -1008, E_PUBKEY = -1009,
       E_SCRYPT = -1010, E_NAME_LEN = -1011, E_FSIZE = -1012, E_ALIGN = -1013, E_BLOCK = -1014,
       E_PLAIN_NAME = -1015, E_RAND_NAME = -1016, E_OVERFLOW = -1100 };
enum { P = 4064, C = 4096, H = 32, NAME_CHARS = 206, NAME_BYTES = 128, OVF = 115, TAG = 16,
       MAX_PLAIN_NAME = NAME_BYTES + OVF - TAG, EXPORT_SIZE = 66, KEY_FILE_MAX = 559 };

typedef struct { uint8_t nonce_key[16], nonce_content[16], iv_name_forw[8], iv_name_back[8],
                 key_dat[32], key_mac[32], key_name[32]; } hdcrypt_key;
typedef struct { uint32_t size; uint8_t data[KEY_FILE_MAX]; } hdcrypt_key_file;
typedef struct { int public_key_only; EVP_PKEY *key_data; } hdcrypt_key_pair;
typedef struct { char overflow_file_name[209]; uint8_t overflow_data[OVF]; char directory_name[211];
                 char key_file_name[84]; } hdcrypt_dir_name;
typedef struct { char overflow_file_name[209]; uint8_t overflow_data[OVF]; char data_file_name[211];
                 char key_file_name[252]; } hdcrypt_file_name;
typedef struct { uint64_t plain_offset; uint32_t plain_size; uint64_t crypt_file_size, plain_file_size,
                 plain_ba_offset; uint32_t plain_ba_size; uint64_t crypt_read_offset;
                 uint32_t crypt_read_size; } hdcrypt_offsets_read;
typedef struct { uint64_t plain_write_offset; uint32_t plain_write_size; uint64_t crypt_file_size,
                 plain_file_size, crypt_read_0_offset; uint32_t crypt_read_0_size;
                 uint64_t plain_read_0_offset; uint32_t plain_read_0_size; uint64_t crypt_read_1_offset;
                 uint32_t crypt_read_1_size; uint64_t plain_read_1_offset; uint32_t plain_read_1_size;
                 uint64_t crypt_write_offset; uint32_t crypt_write_size;
                 uint64_t crypt_file_size_new, plain_file_size_new; } hdcrypt_offsets_write;

static const char B32[] = "abcdefghijklmnopqrstuvwxyz234567";

/* HMAC-SHA256 over a || b || c. */
static void mac3(const uint8_t *key, const void *a, size_t alen, const void *b, size_t blen,
                 const void *c, size_t clen, uint8_t out[32]) {
    EVP_MAC *m = EVP_MAC_fetch(NULL, "HMAC", NULL);
    EVP_MAC_CTX *x = EVP_MAC_CTX_new(m);
    OSSL_PARAM ps[] = { OSSL_PARAM_construct_utf8_string("digest", "SHA256", 0), OSSL_PARAM_construct_end() };
    size_t len = 32;
    EVP_MAC_init(x, key, 32, ps);
    EVP_MAC_update(x, a, alen), EVP_MAC_update(x, b, blen), EVP_MAC_update(x, c, clen);
    EVP_MAC_final(x, out, &len, 32);
    EVP_MAC_CTX_free(x);
    EVP_MAC_free(m);
}
#define mac2(key, a, alen, b, blen, out) mac3(key, a, alen, b, blen, "", 0, out)

static int ctr(const uint8_t key[32], const uint8_t iv[16], const uint8_t *in, int len, uint8_t *out) {
    EVP_CIPHER_CTX *c = EVP_CIPHER_CTX_new();
    int n, ok = c && EVP_EncryptInit_ex(c, EVP_aes_256_ctr(), NULL, key, iv) &&
                EVP_EncryptUpdate(c, out, &n, in, len);
    EVP_CIPHER_CTX_free(c);
    return ok;
}

/* AES-256-GCM; on decryption returns 0 when the tag does not match. */
static int gcm(int enc, const uint8_t key[32], const uint8_t nonce[12], const void *aad, int aadlen,
               const uint8_t *in, int len, uint8_t *out, uint8_t tag[16]) {
    EVP_CIPHER_CTX *c = EVP_CIPHER_CTX_new();
    int n, ok = c && EVP_CipherInit_ex(c, EVP_aes_256_gcm(), NULL, key, nonce, enc) &&
                (!aadlen || EVP_CipherUpdate(c, NULL, &n, aad, aadlen)) &&
                EVP_CipherUpdate(c, out, &n, in, len) &&
                (enc || EVP_CIPHER_CTX_ctrl(c, EVP_CTRL_GCM_SET_TAG, 16, tag)) &&
                EVP_CipherFinal_ex(c, out + n, &n) &&
                (!enc || EVP_CIPHER_CTX_ctrl(c, EVP_CTRL_GCM_GET_TAG, 16, tag));
    EVP_CIPHER_CTX_free(c);
    return ok;
}

static void b32enc(const uint8_t *in, size_t nbytes, size_t nchars, char *out) {
    for (size_t i = 0; i < nchars; i++) {
        unsigned v = 0;
        for (size_t bit = i * 5; bit < i * 5 + 5; bit++)
            v = v << 1 | (bit / 8 < nbytes ? in[bit / 8] >> (7 - bit % 8) & 1 : 0);
        out[i] = B32[v];
    }
    out[nchars] = 0;
}

/* Decodes nchars base32 characters into nchars*5/8 bytes; -1 on a foreign character. */
static int b32dec(const char *in, size_t nchars, uint8_t *out) {
    memset(out, 0, nchars * 5 / 8);
    for (size_t i = 0; i < nchars; i++) {
        const char *p = strchr(B32, in[i] >= 'A' && in[i] <= 'Z' ? in[i] + 32 : in[i]);
        if (!in[i] || !p) return -1;
        for (int k = 0; k < 5; k++) {
            size_t bit = i * 5 + k;
            if (bit / 8 < nchars * 5 / 8 && (p - B32) >> (4 - k) & 1) out[bit / 8] |= 0x80 >> bit % 8;
        }
    }
    return (int)(nchars * 5 / 8);
}

static uint64_t p2c(uint64_t p) { return p / P * C + (p % P ? p % P + H : 0); }
static uint64_t min64(uint64_t a, uint64_t b) { return a < b ? a : b; }

API int hdcrypt_generate_key(hdcrypt_key *key) {
    if (!key) return E_NULL;
    return RAND_bytes((uint8_t *)key, sizeof *key) == 1 ? OK : E_OPENSSL;
}

API int hdcrypt_generate_key_pair(hdcrypt_key_pair *kp) {
    if (!kp) return E_NULL;
    kp->public_key_only = 0;
    kp->key_data = EVP_PKEY_Q_keygen(NULL, NULL, "X25519");
    return kp->key_data ? OK : E_OPENSSL;
}

/* Export: version 1, scrypt log2(N), 16-byte salt, GCM(private key) 32 bytes, 16-byte tag. */
static int scrypt_key(const char *password, const uint8_t *salt, int logn, uint8_t key[32]) {
    return EVP_PBE_scrypt(password, strlen(password), salt, 16, 1ull << logn, 8, 1, 128ull << 20, key, 32)
           ? OK : E_SCRYPT;
}

API int hdcrypt_export_key_pair(const hdcrypt_key_pair *kp, const char *password, uint32_t *buf_size, uint8_t *buf) {
    uint8_t key[32], priv[32], zero[12] = {0};
    size_t len = 32;
    int rc;
    if (!kp || !kp->key_data || !password || !buf_size || !buf) return E_NULL;
    if (kp->public_key_only) return E_PUBKEY;
    if (*buf_size < EXPORT_SIZE) return E_BUFSIZE;
    buf[0] = 1, buf[1] = 15;
    if (RAND_bytes(buf + 2, 16) != 1 || !EVP_PKEY_get_raw_private_key(kp->key_data, priv, &len)) return E_OPENSSL;
    if ((rc = scrypt_key(password, buf + 2, buf[1], key))) return rc;
    rc = gcm(1, key, zero, buf, 18, priv, 32, buf + 18, buf + 50) ? OK : E_OPENSSL;
    OPENSSL_cleanse(priv, 32), OPENSSL_cleanse(key, 32);
    if (!rc) *buf_size = EXPORT_SIZE;
    return rc;
}

/* A wrong password fails the GCM tag and answers HDCRYPT_E_OPENSSL_ERROR, which the importer
 * reads as an invalid password. */
API int hdcrypt_import_key_pair(uint32_t buf_size, const uint8_t *buf, const char *password, hdcrypt_key_pair *kp) {
    uint8_t key[32], priv[32], zero[12] = {0}, tag[16];
    int rc;
    if (!buf || !password || !kp) return E_NULL;
    if (buf_size != EXPORT_SIZE || buf[0] != 1 || buf[1] < 10 || buf[1] > 16) return E_KF_FORMAT;
    if ((rc = scrypt_key(password, buf + 2, buf[1], key))) return rc;
    memcpy(tag, buf + 50, 16);
    if (!gcm(0, key, zero, buf, 18, buf + 18, 32, priv, tag)) return E_OPENSSL;
    kp->public_key_only = 0;
    kp->key_data = EVP_PKEY_new_raw_private_key(EVP_PKEY_X25519, NULL, priv, 32);
    OPENSSL_cleanse(priv, 32), OPENSSL_cleanse(key, 32);
    return kp->key_data ? OK : E_OPENSSL;
}

/* File/folder key file: version 1, 12-byte nonce, GCM(key) 144 bytes, 16-byte tag. The wrapping
 * key is HMAC(parent key_dat, parent nonce_key); the plain name is the AAD. */
API int hdcrypt_enc_key_to_file(const hdcrypt_key *enc, const hdcrypt_key *in, const char *plain_name, hdcrypt_key_file *kf) {
    uint8_t wk[32];
    if (!enc || !in || !plain_name || !kf) return E_NULL;
    memset(kf, 0, sizeof *kf);
    mac2(enc->key_dat, enc->nonce_key, 16, "", 0, wk);
    kf->data[0] = 1;
    if (RAND_bytes(kf->data + 1, 12) != 1 ||
        !gcm(1, wk, kf->data + 1, plain_name, strlen(plain_name), (const uint8_t *)in, sizeof *in,
             kf->data + 13, kf->data + 13 + sizeof *in)) return E_OPENSSL;
    kf->size = 13 + sizeof *in + 16;
    return OK;
}

API int hdcrypt_dec_key_from_file(const hdcrypt_key *dec, const hdcrypt_key_file *kf, const char *plain_name, hdcrypt_key *out) {
    uint8_t wk[32], tag[16];
    if (!dec || !kf || !plain_name || !out) return E_NULL;
    if (kf->size != 13 + sizeof *out + 16 || kf->data[0] != 1) return E_KF_FORMAT;
    mac2(dec->key_dat, dec->nonce_key, 16, "", 0, wk);
    memcpy(tag, kf->data + 13 + sizeof *out, 16);
    return gcm(0, wk, kf->data + 1, plain_name, strlen(plain_name), kf->data + 13, sizeof *out,
               (uint8_t *)out, tag) ? OK : E_KF_DECRYPT;
}

/* Shared secret of an X25519 pair -> AES key: SHA-256(secret || ephemeral public key). */
static int ecdh_key(EVP_PKEY *own, EVP_PKEY *peer, const uint8_t eph_pub[32], uint8_t key[32]) {
    uint8_t secret[64];
    size_t len = sizeof secret;
    EVP_PKEY_CTX *c = EVP_PKEY_CTX_new(own, NULL);
    int ok = c && EVP_PKEY_derive_init(c) > 0 && EVP_PKEY_derive_set_peer(c, peer) > 0 &&
             EVP_PKEY_derive(c, secret, &len) > 0;
    EVP_PKEY_CTX_free(c);
    if (ok) mac2((const uint8_t[32]){0}, secret, len, eph_pub, 32, key);
    OPENSSL_cleanse(secret, sizeof secret);
    return ok;
}

/* Container key file: version 1, ephemeral X25519 public key, GCM(key || plain name), tag; the
 * random container name is the AAD. */
API int hdcrypt_enc_tl_key_to_file(const hdcrypt_key_pair *kp, const hdcrypt_key *tl, const char *plain_name,
                                   const char *rand_name, hdcrypt_key_file *kf) {
    uint8_t pt[sizeof *tl + 256], key[32], zero[12] = {0};
    size_t nlen = plain_name ? strlen(plain_name) : 0, len = 32;
    EVP_PKEY *eph;
    int ok;
    if (!kp || !kp->key_data || !tl || !rand_name || !kf) return E_NULL;
    if (!*rand_name) return E_RAND_NAME;
    if (nlen > 255) return E_NAME_LEN;
    memset(kf, 0, sizeof *kf);
    memcpy(pt, tl, sizeof *tl), memcpy(pt + sizeof *tl, plain_name ? plain_name : "", nlen);
    if (!(eph = EVP_PKEY_Q_keygen(NULL, NULL, "X25519"))) return E_OPENSSL;
    kf->data[0] = 1;
    ok = EVP_PKEY_get_raw_public_key(eph, kf->data + 1, &len) && ecdh_key(eph, kp->key_data, kf->data + 1, key) &&
         gcm(1, key, zero, rand_name, strlen(rand_name), pt, sizeof *tl + nlen, kf->data + 33,
             kf->data + 33 + sizeof *tl + nlen);
    EVP_PKEY_free(eph);
    OPENSSL_cleanse(pt, sizeof pt);
    kf->size = 33 + sizeof *tl + nlen + 16;
    return ok ? OK : E_OPENSSL;
}

API int hdcrypt_dec_tl_key_from_file(const hdcrypt_key_pair *kp, const hdcrypt_key_file *kf, const char *rand_name,
                                     uint32_t *name_size, char *name, hdcrypt_key *tl) {
    uint8_t pt[sizeof *tl + 256], key[32], zero[12] = {0}, tag[16];
    EVP_PKEY *eph;
    int ok;
    size_t nlen;
    if (!kp || !kp->key_data || !kf || !rand_name || !name_size || !name || !tl) return E_NULL;
    if (kp->public_key_only) return E_PUBKEY;
    if (kf->size < 33 + sizeof *tl + 16 || kf->size > 33 + sizeof *tl + 255 + 16 || kf->data[0] != 1) return E_KF_FORMAT;
    nlen = kf->size - 33 - sizeof *tl - 16;
    if (*name_size < nlen + 1) return E_BUFSIZE;
    if (!(eph = EVP_PKEY_new_raw_public_key(EVP_PKEY_X25519, NULL, kf->data + 1, 32))) return E_KF_FORMAT;
    memcpy(tag, kf->data + 33 + sizeof *tl + nlen, 16);
    ok = ecdh_key(kp->key_data, eph, kf->data + 1, key) &&
         gcm(0, key, zero, rand_name, strlen(rand_name), kf->data + 33, sizeof *tl + nlen, pt, tag);
    EVP_PKEY_free(eph);
    if (!ok) return E_KF_DECRYPT;
    memcpy(tl, pt, sizeof *tl), memcpy(name, pt + sizeof *tl, nlen), name[nlen] = 0;
    *name_size = nlen;
    OPENSSL_cleanse(pt, sizeof pt);
    return OK;
}

/* The container key file name of an account: base32(SHA-256(account)) + ".0.k". */
API int hdcrypt_get_tl_dir_key_name(const char *account, uint32_t *name_size, char *name) {
    uint8_t md[32];
    if (!account || !name_size || !name) return E_NULL;
    if (*name_size < 52 + 4 + 1) return E_BUFSIZE;
    if (!EVP_Digest(account, strlen(account), md, NULL, EVP_sha256(), NULL)) return E_OPENSSL;
    b32enc(md, 32, 52, name), strcat(name, ".0.k");
    *name_size = 56;
    return OK;
}

/* "D_HDTLRN_" + 20 random base32 characters + ".c". */
API int hdcrypt_get_rand_dir_name(uint32_t *name_size, char *name) {
    uint8_t r[20];
    if (!name_size || !name) return E_NULL;
    if (*name_size < 9 + 20 + 2 + 1) return E_BUFSIZE;
    if (RAND_bytes(r, 20) != 1) return E_OPENSSL;
    strcpy(name, "D_HDTLRN_");
    for (int i = 0; i < 20; i++) name[9 + i] = B32[r[i] & 31];
    strcpy(name + 29, ".c");
    *name_size = 31;
    return OK;
}

/* Name blob = 16-byte SIV tag || AES-256-CTR(name). A blob of up to 128 bytes fits the name (at
 * most 205 characters); a longer one is padded to 243 bytes: its first 206 base32 characters
 * form the name (210 with ".0.d", the length that marks an overflow) and bytes 128..242 are the
 * overflow data. */
static void name_keys(const hdcrypt_key *k, uint8_t ek[32]) { mac2(k->key_name, "E", 1, k->iv_name_back, 8, ek); }

static int enc_name(const hdcrypt_key *k, const char *plain, char *enc, char *ovf_name, uint8_t *ovf, char *dir_key) {
    uint8_t blob[NAME_BYTES + OVF + 1] = {0}, pt[MAX_PLAIN_NAME] = {0}, ek[32], t[32];
    size_t n = strlen(plain), chars;
    if (!n) return E_PLAIN_NAME;
    if (n > MAX_PLAIN_NAME) return E_NAME_LEN;
    memcpy(pt, plain, n);
    if (TAG + n > NAME_BYTES) n = MAX_PLAIN_NAME;
    mac2(k->key_name, k->iv_name_forw, 8, pt, n, t);
    memcpy(blob, t, TAG);
    name_keys(k, ek);
    if (!ctr(ek, blob, pt, n, blob + TAG)) return E_OPENSSL;
    chars = n == MAX_PLAIN_NAME ? NAME_CHARS : ((TAG + n) * 8 + 4) / 5;
    b32enc(blob, TAG + n, chars, enc);
    if (n == MAX_PLAIN_NAME) strcpy(ovf_name, enc), strcat(ovf_name, ".n"), memcpy(ovf, blob + NAME_BYTES, OVF);
    if (dir_key) mac2(k->key_name, "K", 1, plain, strlen(plain), t), b32enc(t, 20, 32, dir_key), strcat(dir_key, ".0.k");
    strcat(enc, ".0.d");
    return OK;
}

API int hdcrypt_enc_file_name(const hdcrypt_key *k, const char *plain, hdcrypt_file_name *out) {
    int rc;
    if (!k || !plain || !out) return E_NULL;
    memset(out, 0, sizeof *out);
    if ((rc = enc_name(k, plain, out->data_file_name, out->overflow_file_name, out->overflow_data, NULL))) return rc;
    strcpy(out->key_file_name, out->data_file_name), strcpy(out->key_file_name + strlen(out->key_file_name) - 4, ".-.0.k");
    return OK;
}

API int hdcrypt_enc_dir_name(const hdcrypt_key *k, const char *plain, hdcrypt_dir_name *out) {
    if (!k || !plain || !out) return E_NULL;
    memset(out, 0, sizeof *out);
    return enc_name(k, plain, out->directory_name, out->overflow_file_name, out->overflow_data, out->key_file_name);
}

API int hdcrypt_dec_name(const hdcrypt_key *k, const char *enc, const uint8_t *ovf, uint32_t *name_size, char *name) {
    uint8_t blob[NAME_BYTES + OVF] = {0}, pt[MAX_PLAIN_NAME], ek[32], t[32];
    size_t len, chars;
    int n;
    if (!k || !enc || !name_size || !name) return E_NULL;
    len = strlen(enc);
    if (len < 5 || strcasecmp(enc + len - 4, ".0.d") || (chars = len - 4) > NAME_CHARS) return E_ENCODING;
    if ((n = b32dec(enc, chars, blob)) < TAG + 1 || (chars < NAME_CHARS && ((size_t)n * 8 + 4) / 5 != chars)) return E_ENCODING;
    if (chars == NAME_CHARS) {
        if (!ovf) return E_OVERFLOW;
        memcpy(blob + NAME_BYTES, ovf, OVF), n = NAME_BYTES + OVF;
    }
    n -= TAG;
    name_keys(k, ek);
    if (!ctr(ek, blob, blob + TAG, n, pt)) return E_OPENSSL;
    mac2(k->key_name, k->iv_name_forw, 8, pt, n, t);
    if (CRYPTO_memcmp(t, blob, TAG)) return E_BLOCK;
    while (n && !pt[n - 1]) n--;
    if (*name_size < (uint32_t)n + 1) return E_BUFSIZE;
    memcpy(name, pt, n), name[n] = 0;
    *name_size = n;
    return OK;
}

API int hdcrypt_fsize_plain_to_crypt(uint64_t plain, uint64_t *crypt) {
    if (!crypt) return E_NULL;
    *crypt = p2c(plain);
    return OK;
}

API int hdcrypt_fsize_crypt_to_plain(uint64_t crypt, uint64_t *plain) {
    if (!plain) return E_NULL;
    if (crypt % C && crypt % C <= H) return E_FSIZE;
    *plain = crypt / C * P + (crypt % C ? crypt % C - H : 0);
    return OK;
}

/* The write re-encrypts the whole blocks it touches: range 0 is the plain head of the first block
 * before the write, range 1 the plain tail of the last block after it, both read back first. */
API int hdcrypt_offsets_plain_write(uint64_t off, uint32_t size, uint64_t fsize, hdcrypt_offsets_write *o) {
    uint64_t end = off + size, nsize = end > fsize ? end : fsize, b0 = off / P, b1, span, tail;
    if (!o) return E_NULL;
    if (off > fsize) return E_PARAM;
    memset(o, 0, sizeof *o);
    o->plain_write_offset = off, o->plain_write_size = size, o->plain_file_size = fsize;
    o->crypt_file_size = p2c(fsize), o->plain_file_size_new = nsize, o->crypt_file_size_new = p2c(nsize);
    o->crypt_write_offset = b0 * C;
    if (!size) return OK;
    b1 = (end - 1) / P, span = min64((b1 + 1) * P, nsize), tail = min64((b1 + 1) * P, fsize);
    if (p2c(span) - b0 * C > UINT32_MAX) return E_PARAM;
    o->crypt_write_size = p2c(span) - b0 * C;
    if (off > b0 * P) {
        o->plain_read_0_offset = b0 * P, o->plain_read_0_size = off - b0 * P;
        o->crypt_read_0_offset = b0 * C, o->crypt_read_0_size = p2c(min64((b0 + 1) * P, fsize)) - b0 * C;
    }
    if (tail > end) {
        o->plain_read_1_offset = end, o->plain_read_1_size = tail - end;
        o->crypt_read_1_offset = b1 * C, o->crypt_read_1_size = p2c(tail) - b1 * C;
    }
    return OK;
}

/* plain_ba_offset is where the requested bytes start in the decrypted blocks, not in the file. */
API int hdcrypt_offsets_plain_read(uint64_t off, uint32_t size, uint64_t fsize, hdcrypt_offsets_read *o) {
    uint64_t b0 = off / P, span;
    if (!o) return E_NULL;
    if (off > fsize) return E_PARAM;
    memset(o, 0, sizeof *o);
    if (size > fsize - off) size = fsize - off;
    o->plain_offset = off, o->plain_size = size, o->plain_file_size = fsize, o->crypt_file_size = p2c(fsize);
    o->plain_ba_offset = off - b0 * P, o->crypt_read_offset = b0 * C;
    if (!size) return OK;
    span = min64(((off + size - 1) / P + 1) * P, fsize);
    if (p2c(span) - b0 * C > UINT32_MAX) return E_PARAM;
    o->plain_ba_size = span - b0 * P, o->crypt_read_size = p2c(span) - b0 * C;
    return OK;
}

/* Block tag: HMAC(key_mac, nonce_content || block index || IV || ciphertext), first 16 bytes. */
static void block_tag(const hdcrypt_key *k, uint64_t index, const uint8_t *block, size_t len, uint8_t tag[32]) {
    uint8_t head[40];
    memcpy(head, k->nonce_content, 16), memcpy(head + 24, block, 16);
    for (int i = 0; i < 8; i++) head[16 + i] = index >> 8 * i;
    mac3(k->key_mac, head, 40, block + H, len - H, "", 0, tag);
}

API int hdcrypt_enc_plain_write(const hdcrypt_key *k, uint32_t plain_size, const uint8_t *plain,
                                uint32_t r0_size, const uint8_t *r0, uint32_t r1_size, const uint8_t *r1,
                                const hdcrypt_offsets_write *o, uint32_t crypt_size, uint8_t *crypt) {
    const uint8_t *src[3] = { r0, plain, r1 };
    uint32_t left[3] = { r0_size, plain_size, r1_size }, total = r0_size + plain_size + r1_size;
    uint8_t buf[P], tag[32];
    uint64_t index = o ? o->crypt_write_offset / C : 0;
    int s = 0;
    if (!k || !o || !crypt || (plain_size && !plain) || (r0_size && !r0) || (r1_size && !r1)) return E_NULL;
    if (plain_size != o->plain_write_size) return E_PARAM;
    if (r0_size != o->plain_read_0_size || r1_size != o->plain_read_1_size) return E_ALIGN;
    if (crypt_size < o->crypt_write_size) return E_BUFSIZE;
    for (uint32_t done = 0; done < total; index++) {
        uint32_t n = total - done < P ? total - done : P;
        for (uint32_t got = 0; got < n; s += !left[s]) {
            uint32_t m = left[s] < n - got ? left[s] : n - got;
            if (m) memcpy(buf + got, src[s], m), src[s] += m, left[s] -= m, got += m;
        }
        if (RAND_bytes(crypt, 16) != 1 || !ctr(k->key_dat, crypt, buf, n, crypt + H)) return E_OPENSSL;
        block_tag(k, index, crypt, n + H, tag);
        memcpy(crypt + 16, tag, 16);
        crypt += n + H, done += n;
    }
    OPENSSL_cleanse(buf, sizeof buf);
    return OK;
}

API int hdcrypt_dec_read(const hdcrypt_key *k, uint32_t crypt_size, const uint8_t *crypt,
                         const hdcrypt_offsets_read *o, uint32_t plain_size, uint8_t *plain) {
    uint8_t buf[P], tag[32];
    uint64_t index, pos = 0, from, to;
    if (!k || !o || (o->crypt_read_size && !crypt) || (o->plain_size && !plain)) return E_NULL;
    if (crypt_size < o->crypt_read_size || plain_size < o->plain_size) return E_BUFSIZE;
    if (o->crypt_read_offset % C) return E_ALIGN;
    index = o->crypt_read_offset / C;
    for (uint32_t at = 0; at < o->crypt_read_size; at += C, index++, pos += P) {
        uint32_t len = o->crypt_read_size - at < C ? o->crypt_read_size - at : C, n = len - H;
        if (len <= H) return E_ALIGN;
        block_tag(k, index, crypt + at, len, tag);
        if (CRYPTO_memcmp(tag, crypt + at + 16, 16)) return E_BLOCK;
        if (!ctr(k->key_dat, crypt + at, crypt + at + H, n, buf)) return E_OPENSSL;
        from = pos > o->plain_ba_offset ? pos : o->plain_ba_offset;
        to = min64(pos + n, o->plain_ba_offset + o->plain_size);
        if (to > from) memcpy(plain + (from - o->plain_ba_offset), buf + (from - pos), to - from);
    }
    OPENSSL_cleanse(buf, sizeof buf);
    return OK;
}
