/*
 * Import entry points by file path, by a list of numbers, or from data set beforehand;
 * implementations throw for forms they do not support.
 */
using System.Collections.Generic;

namespace GalbeLix.DoNotCallListRegistryCheck.DNCEngine
{
    public interface IDncImporter
    {
        void Import(string filePath);
        void Import(List<string> phoneNumberList);
        void Import();
    }
}
