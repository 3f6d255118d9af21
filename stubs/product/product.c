/* Stand-in for the product (Acrobat.exe) and the browser (iexplore.exe): a plain native program that
 * runs until it is closed, so that the diagnostics can find it by name, dump it and stop it. */
#include <unistd.h>

int main(void)
{
    for (;;)
    {
        pause();
    }
}
