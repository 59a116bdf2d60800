/*
 * Produces the full tweak list from one of two sources chosen at construction: a string array
 * passed with an OS code to RegistryTweakSerializer, or a JSON document read by Newtonsoft.Json. A
 * second method filters a given list by category. Both methods log any exception and rethrow it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;
using DoNotSpy10.model;
using DoNotSpy10.service;

namespace DoNotSpy10.repository
{
    class RegistryTweakRepository
    {
        private readonly RegistryTweakSerializer _serializer;

        private readonly int _os;
        private readonly string[] _dataArray;
        private readonly string _dataJson;
        private readonly bool _useJson;
        /// <summary>
        /// The OS code and dataArray are used only when useJson is false, and dataJson only when it
        /// is true.
        /// </summary>
        public RegistryTweakRepository(int os, bool useJson, string[] dataArray, string dataJson)
        {
            _serializer = new RegistryTweakSerializer();

            _dataArray = dataArray;
            _dataJson = dataJson;
            _useJson = useJson;
            _os = os;
        }

        public List<RegistryTweak> GetRegistryTweaksWithCategory(List<RegistryTweak> registryTweaks, Category category)
        {
            try
            {
                // Keeps the input order; a null list throws here and is logged before the rethrow.
                return registryTweaks.Where(r => r.Category == category).ToList();
            }
            catch (Exception e)
            {
                LogService.LogError(e);
                throw;
            }
        }

        public List<RegistryTweak> GetRegistryTweaks()
        {
            try
            {
                if(!_useJson)
                {
                    return _serializer.LoadArrayToRegistryTweaks(_dataArray, _os);
                }
                else
                {
                    // Newtonsoft builds each tweak through its single public constructor, matching
                    // parameter names to JSON properties, and then sets the remaining writable
                    // properties.
                    return JsonConvert.DeserializeObject<List<RegistryTweak>>(_dataJson);
                }
            }
            catch (Exception e)
            {
                LogService.LogError(e);
                throw;
            }
        }
    }
}
