/*
 * Stand-in for the advapi32.dll crypto calls in src/Crypto.cs, on OpenSSL's libcrypto:
 * an MD5 hash of the passphrase, an RC2 key of 40 bits derived from it, and RC2-CBC with a zero
 * IV and PKCS#5 padding. Handles are heap blocks; errors go to SetLastError in libkernel32.so.
 */
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <openssl/md5.h>
#include <openssl/rc2.h>

#define CALG_MD5 0x8003u
#define CALG_RC2 0x6602u
#define ERROR_INVALID_HANDLE 6u
#define ERROR_INVALID_PARAMETER 87u
#define ERROR_MORE_DATA 234u
#define NTE_BAD_DATA 0x80090005u
#define NTE_BAD_ALGID 0x80090008u

typedef int BOOL;

extern void SetLastError(uint32_t uError);

typedef struct { int iMagic; } PROV;
typedef struct { MD5_CTX ctx; } HASH;
typedef struct { RC2_KEY key; } KEY;

static BOOL Fail(uint32_t uError)
{
	SetLastError(uError);
	return 0;
}

BOOL CryptAcquireContext(void **phProv, const char *szContainer, const char *szProvider, uint32_t uProvType, uint32_t uFlags)
{
	PROV *pProv;
	if (phProv == NULL)
		return Fail(ERROR_INVALID_PARAMETER);
	pProv = calloc(1, sizeof(PROV));
	pProv->iMagic = 1;
	*phProv = pProv;
	return 1;
}

BOOL CryptReleaseContext(void *hProv, uint32_t uFlags)
{
	if (hProv == NULL)
		return Fail(ERROR_INVALID_HANDLE);
	free(hProv);
	return 1;
}

BOOL CryptCreateHash(void *hProv, uint32_t uAlgid, void *hKey, uint32_t uFlags, void **phHash)
{
	HASH *pHash;
	if (hProv == NULL || phHash == NULL)
		return Fail(ERROR_INVALID_PARAMETER);
	if (uAlgid != CALG_MD5)
		return Fail(NTE_BAD_ALGID);
	pHash = calloc(1, sizeof(HASH));
	MD5_Init(&pHash->ctx);
	*phHash = pHash;
	return 1;
}

BOOL CryptHashData(void *hHash, const unsigned char *pbData, uint32_t uDataLen, uint32_t uFlags)
{
	if (hHash == NULL)
		return Fail(ERROR_INVALID_HANDLE);
	MD5_Update(&((HASH *)hHash)->ctx, pbData, uDataLen);
	return 1;
}

BOOL CryptDeriveKey(void *hProv, uint32_t uAlgid, void *hBaseData, uint32_t uFlags, void **phKey)
{
	MD5_CTX ctx;
	unsigned char byDigest[MD5_DIGEST_LENGTH];
	KEY *pKey;
	if (hProv == NULL || hBaseData == NULL || phKey == NULL)
		return Fail(ERROR_INVALID_PARAMETER);
	if (uAlgid != CALG_RC2)
		return Fail(NTE_BAD_ALGID);
	ctx = ((HASH *)hBaseData)->ctx;
	MD5_Final(byDigest, &ctx);
	pKey = calloc(1, sizeof(KEY));
	/* 40-bit key: the first five bytes of the hash, 40 effective bits. */
	RC2_set_key(&pKey->key, 5, byDigest, 40);
	*phKey = pKey;
	return 1;
}

BOOL CryptEncrypt(void *hKey, void *hHash, BOOL bFinal, uint32_t uFlags, unsigned char *pbData, uint32_t *puDataLen, uint32_t uBufLen)
{
	unsigned char byIV[8] = { 0 };
	uint32_t uLen, uPadded, i;
	if (hKey == NULL || puDataLen == NULL)
		return Fail(ERROR_INVALID_PARAMETER);
	uLen = *puDataLen;
	uPadded = bFinal ? (uLen / 8 + 1) * 8 : uLen;
	if (!bFinal && uLen % 8 != 0)
		return Fail(NTE_BAD_DATA);
	if (pbData == NULL) {
		*puDataLen = uPadded;
		return 1;
	}
	if (uBufLen < uPadded) {
		*puDataLen = uPadded;
		return Fail(ERROR_MORE_DATA);
	}
	for (i = uLen; i < uPadded; i++)
		pbData[i] = (unsigned char)(uPadded - uLen);
	RC2_cbc_encrypt(pbData, pbData, uPadded, &((KEY *)hKey)->key, byIV, RC2_ENCRYPT);
	*puDataLen = uPadded;
	return 1;
}

BOOL CryptDecrypt(void *hKey, void *hHash, BOOL bFinal, uint32_t uFlags, unsigned char *pbData, uint32_t *puDataLen)
{
	unsigned char byIV[8] = { 0 };
	uint32_t uLen, uPad, i;
	if (hKey == NULL || puDataLen == NULL || pbData == NULL)
		return Fail(ERROR_INVALID_PARAMETER);
	uLen = *puDataLen;
	if (uLen == 0 || uLen % 8 != 0)
		return Fail(NTE_BAD_DATA);
	RC2_cbc_encrypt(pbData, pbData, uLen, &((KEY *)hKey)->key, byIV, RC2_DECRYPT);
	if (bFinal) {
		uPad = pbData[uLen - 1];
		if (uPad < 1 || uPad > 8)
			return Fail(NTE_BAD_DATA);
		for (i = uLen - uPad; i < uLen; i++)
			if (pbData[i] != uPad)
				return Fail(NTE_BAD_DATA);
		uLen -= uPad;
	}
	*puDataLen = uLen;
	return 1;
}

BOOL CryptDestroyHash(void *hHash)
{
	if (hHash == NULL)
		return Fail(ERROR_INVALID_HANDLE);
	free(hHash);
	return 1;
}

BOOL CryptDestroyKey(void *hKey)
{
	if (hKey == NULL)
		return Fail(ERROR_INVALID_HANDLE);
	free(hKey);
	return 1;
}
