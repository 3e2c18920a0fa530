/* Stand-in for user32's RegisterWindowMessage: the same name (case-insensitive) gives the same
   message id within the process, ids from 0xC000 on as the platform gives them. */
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <pthread.h>

static char **names;
static unsigned int count;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

unsigned int RegisterWindowMessage(const char *name)
{
    unsigned int i, id = 0;
    if (name == NULL || *name == '\0')
        return 0;
    pthread_mutex_lock(&lock);
    for (i = 0; i < count && strcasecmp(names[i], name) != 0; i++)
        ;
    if (i == count && i < 0x4000)
    {
        char **grown = realloc(names, (count + 1) * sizeof *names);
        if (grown != NULL && (grown[count] = strdup(name)) != NULL)
        {
            names = grown;
            count++;
        }
        else if (grown != NULL)
            names = grown;
    }
    if (i < count)
        id = 0xC000 + i;
    pthread_mutex_unlock(&lock);
    return id;
}
