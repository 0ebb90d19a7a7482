/*
 * Defines combinable file-state flags, where Locked | Shared is stored as 6, and a list of
 * external file kinds in which None is zero and so the default value.
 */
using System;

namespace QfmExternalCommunication
{
    [Flags]
    public enum ExternalFileStates
    {
        Available = 1,
        Locked = 2,
        Shared = 4,
    }

    public enum ExternalFileType
    {
        None = 0,
        QBAccountantCopyFile = 1,
        QBAccountantChangesFile = 2,
        QBAccountantTransferFile = 3,
        QBBackupFile = 4,
        QBCompanyFile = 5,
        QBPortableFile = 6
    }
}
