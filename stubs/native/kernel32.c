/*
 * Stand-in for the two kernel32.dll calls in src/Crypto.cs: GetLastError and FormatMessage.
 * libadvapi32.so records its errors here through SetLastError.
 */
#include <stdint.h>
#include <stdio.h>

static __thread uint32_t g_uLastError;

void SetLastError(uint32_t uError)
{
	g_uLastError = uError;
}

uint32_t GetLastError(void)
{
	return g_uLastError;
}

/* Only FORMAT_MESSAGE_FROM_SYSTEM for the errors libadvapi32.so sets. */
uint32_t FormatMessage(uint32_t uFlags, const char *szSource, uint32_t uMessageId, uint32_t uLanguageId,
	char *szBuffer, uint32_t uSize, void *pArguments)
{
	const char *szText;
	int n;
	switch (uMessageId) {
	case 0: szText = "The operation completed successfully."; break;
	case 6: szText = "The handle is invalid."; break;
	case 87: szText = "The parameter is incorrect."; break;
	case 234: szText = "More data is available."; break;
	case 0x80090005: szText = "Bad Data."; break;
	case 0x80090008: szText = "Invalid algorithm specified."; break;
	default: szText = "Unknown error."; break;
	}
	if (szBuffer == NULL || uSize == 0)
		return 0;
	n = snprintf(szBuffer, uSize, "%s", szText);
	return n < 0 ? 0 : ((uint32_t)n < uSize ? (uint32_t)n : uSize - 1);
}
