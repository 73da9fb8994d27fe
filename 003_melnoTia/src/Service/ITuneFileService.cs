/*
 * Contract to list, fetch by name, check, save and delete TunePlusFile items; the last three
 * return bool.
 */
using System.Collections.Generic;
using _melnoTia.Model;

namespace _melnoTia.Service
{
    public interface ITuneFileService
    {
        List<TunePlusFile> GetFiles();
        TunePlusFile GetFile(string fileName);
        bool Exists(TunePlusFile file);
        bool SaveFile(TunePlusFile file);
        bool DeleteFile(TunePlusFile file);
    }
}
