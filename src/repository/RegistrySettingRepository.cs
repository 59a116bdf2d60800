/*
 * Holds no state, and its only constructor has an empty body.
 */
using DoNotSpy10.model;
using DoNotSpy10.service;

namespace DoNotSpy10.repository
{
    class RegistrySettingRepository
    {
        public RegistrySettingRepository()
        {
           
        }
    }
}
