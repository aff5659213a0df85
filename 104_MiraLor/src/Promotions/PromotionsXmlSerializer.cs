/*
 * Keeps promotions in an XML file, placed in a per-account subfolder when a user is logged in.
 * Save and Modify read and rewrite the file through one read-write stream and let a callback
 * decide the new content, while Read only loads it. The async variants run the same work on the
 * thread pool.
 */
using QuareFen.Logging;
using QuareFen.BrivoVia;
using QuareFen.BrivoVia.Data.Promotions;
using MiraLor.Utils;
using MiraLor.Utils.XmlSerialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using System.IO;
using System.Collections.Concurrent;

namespace MiraLor.Promotions
{
    public class PromotionsXmlSerializer
    {
        private readonly string _directoryPath;
        private string _fileName;
        private readonly IBrivoViaService brivoViaService;

        public PromotionsXmlSerializer(string fileName, IBrivoViaService brivoViaService)
        {
            if (string.IsNullOrWhiteSpace(fileName))
            {
                throw new ArgumentException($"{nameof(fileName)} can not be null or white space.");
            }

            _fileName = fileName;
            this.brivoViaService = brivoViaService;
            _directoryPath = PathConstants.PromotionsDirectory;
        }

        /// <summary>
        /// The callback gets the stored promotions, or an empty sequence if they cannot be read,
        /// and its result is serialized back through the same stream.
        /// </summary>
        public void Save(Func<IEnumerable<Promotion>, IEnumerable<Promotion>> getPromotionsForSave)
        {
            EnsureDirectoryCreated();

            // The file stays open for the whole read-modify-write, so the callback's input and the
            // written output share one stream.
            using var stream = StreamHelper.WaitForReadWriteStream(GetPromotionFilePath(), 50);
            var xmlSerializer = new StreamXmlSerializer<PromotionsContainer>(stream);
            PromotionsContainer existingPromotionsContainer = null;

            try
            {
                existingPromotionsContainer = xmlSerializer.Deserialize();
            }
            catch (Exception ex)
            {
                // Read failures are logged and treated as no stored promotions, so the callback's
                // result is still written.
                Log.WriteError(nameof(PromotionsXmlSerializer), ex.ToString());
            }

            var existingPromotions = existingPromotionsContainer?.Promotions ?? Enumerable.Empty<Promotion>();

            var promotionsForSave = getPromotionsForSave(existingPromotions);

            var promotionsContainer = new PromotionsContainer { Promotions = promotionsForSave };

            xmlSerializer.Serialize(promotionsContainer);
        }

        public IEnumerable<Promotion> Read()
        {
            IEnumerable<Promotion> promotions = Enumerable.Empty<Promotion>();
            var filePath = GetPromotionFilePath();
            
            // Without the folder nothing is stored, so the empty default is returned; read errors
            // are not caught here.
            if (Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                using var stream = StreamHelper.WaitForReadStream(filePath, 50);
                var xmlSerializer = new StreamXmlSerializer<PromotionsContainer>(stream);
                promotions = xmlSerializer.Deserialize()?.Promotions ?? Enumerable.Empty<Promotion>();
            }

            return promotions;
        }

        public Task<IEnumerable<Promotion>> ReadAsync()
        {
            return Task.Run(() => Read());
        }

        /// <summary>
        /// Changes must be made to the Promotion objects in place, because the same container is
        /// serialized back; the action receives null when deserialization yields no container.
        /// </summary>
        public void Modify(Action<IEnumerable<Promotion>> modifyPtomotions)
        {
            var filePath = GetPromotionFilePath();

            // Does nothing when the folder is missing; unlike Save, it does not create it.
            if (Directory.Exists(Path.GetDirectoryName(filePath)))
            {
                using var stream = StreamHelper.WaitForReadWriteStream(filePath, 50);
                var xmlSerializer = new StreamXmlSerializer<PromotionsContainer>(stream);
                var promotionsConatainer = xmlSerializer.Deserialize();
                modifyPtomotions(promotionsConatainer?.Promotions);
                xmlSerializer.Serialize(promotionsConatainer);
            }
        }

        public Task ModifyAsync(Action<IEnumerable<Promotion>> modifyPtomotions)
        {
            return Task.Run(() => Modify(modifyPtomotions));
        }

        public void EnsureDirectoryCreated()
        {
            var folderPath = Path.GetDirectoryName(GetPromotionFilePath());

            if (!Directory.Exists(folderPath))
            {
                Directory.CreateDirectory(folderPath);
            }
        }

        private string GetPromotionFilePath()
        {
            string filePath;

            // The path is recomputed on every call, so the login state at call time picks the
            // file; e.g. directory D, account A and name f give D/A/f, or D/f when no user is
            // logged in.
            if (brivoViaService.User.IsLogged)
            {
                filePath = Path.Combine(Path.Combine(_directoryPath, brivoViaService.User.Account), _fileName);
            }
            else
            {
                filePath = Path.Combine(_directoryPath, _fileName);
            }

            return filePath;
        }
    }
}
