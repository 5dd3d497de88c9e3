/*
 * Extension methods that serialize a configuration object to JSON with Newtonsoft.Json and write
 * it to the local path that the IoC-resolved IFileHelper computes for the given name. The path is
 * resolved before the write, and each step is awaited in order.
 */
using System;
using Caliburn.Micro;
using EvbeVo.v2.Shared.Common.Models;
using Newtonsoft.Json;
using EvbeVo.v2.Client.BusinessLogic.Interfaces;
using System.Threading.Tasks;

namespace EvbeVo.v2.Client.BusinessLogic
{
    public static class ConfigMethods
    {
        public static async Task Save(this ConfigfileV2 config, string ConfigName)
        {
            var conf = JsonConvert.SerializeObject(config);
            var localPath = await IoC.Get<IFileHelper>().GetLocalFilePath(ConfigName);
            await IoC.Get<IFileHelper>().WriteAllText(localPath, conf);
        }

        /// <summary>
        /// When settings is null, Newtonsoft's default serializer settings apply, matching the
        /// ConfigfileV2 overload.
        /// </summary>
        public static async Task Save(this UserConfiguration config, string ConfigName, JsonSerializerSettings settings = null)
        {
            var conf = JsonConvert.SerializeObject(config, settings);
            var localPath = await IoC.Get<IFileHelper>().GetLocalFilePath(ConfigName);
            await IoC.Get<IFileHelper>().WriteAllText(localPath, conf);
        }
    }
}
