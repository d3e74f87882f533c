/* Stand-in for the Windows host's user32 (RegisterWindowMessage), so that CSMP_Library's
 * APIHandler loads under Mono: the same name gets the same id, counting up from 0xC000. */
#include <stdlib.h>
#include <string.h>

static char *names[256];
static int count = 0;

int RegisterWindowMessage(const char *name)
{
    int i;

    for (i = 0; i < count; i++)
        if (!strcmp(names[i], name))
            return 0xC000 + i;
    if (count == 256)
        return 0;
    names[count] = strdup(name);
    return 0xC000 + count++;
}
