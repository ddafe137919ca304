/*
 * Declares Notifier as an empty struct; NotifierConnect reaches its fields through pointer
 * offsets.
 */
using std;

namespace IOCP
{
    struct Notifier
    {
    }
}
