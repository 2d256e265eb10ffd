/*
 * Keeps the SDK's persisted state in one AES-encrypted JSON file under the app's persistent data
 * path, with separate files for production and test. That state is the current account, the
 * remembered emails with their tokens, and a pending code request. The constructor loads the file
 * into _localData once. Getters answer from that in-memory copy, and every mutating call
 * serializes and rewrites the whole file at once. When no file exists yet, data left under older
 * PlayerPrefs keys is moved into the new file and those keys are deleted.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using UnityEngine;

namespace BackOfficeSDK
{
    internal class DorberoIdLocalStorage
    {
        private const string PROD_FILE_NAME = "dorbero/dorberoid.data";
        private const string TEST_FILE_NAME = "dorbero/dorberoid-test.data";

        private readonly string _filePath;
        /// <summary>
        /// The same key material both encrypts and decrypts, so changing the passphrase makes
        /// existing files fail to load in ReadLocalData, which then only logs an error.
        /// </summary>
        private readonly Encryptor _encryptor = new Encryptor("PASSPHRASE_PLACEHOLDER");
        /// <summary>
        /// In-memory mirror of the file; every public method reads or changes it, and the mutating
        /// ones persist it through WriteLocalData.
        /// </summary>
        private DorberoIdLocalData _localData;

        public DorberoIdLocalStorage(bool isProduction)
        {
            // The production flag picks the file name, so production and test data live in
            // separate files.
            _filePath = Path.Combine(Application.persistentDataPath, isProduction ? PROD_FILE_NAME : TEST_FILE_NAME);

            // Loading in the constructor makes the storage ready to query once created, and any
            // first-run migration happens here.
            ReadLocalData();
        }

        public void SaveAccount(Account account)
        {
            // Only id, token and registration flag are copied into the serializable SavedAccount,
            // so these are the only account fields that survive a restart.
            SavedAccount savedAccount = new SavedAccount();
            savedAccount.id = account.id;
            savedAccount.token = account.token;
            savedAccount.isRegistered = account.isRegistered;
            
            _localData.account = savedAccount;
            WriteLocalData();
        }

        public void RemoveAccount()
        {
            _localData.account = null;
            WriteLocalData();
        }

        public Account GetAccount()
        {
            if (_localData.account != null)
            {
                // Rebuilds an Account from the cached fields. The method returns null when nothing
                // is saved, for example after RemoveAccount.
                return Account.CreateCachedAccount(_localData.account.id, _localData.account.token, _localData.account.isRegistered);
            }

            return null;
        }

        public int GetSavedEmailsCount()
        {
            return _localData.savedEmails != null ? _localData.savedEmails.Count : 0;
        }

        /// <summary>
        /// Pair this with GetSavedEmailsCount: the index must run from 0 to count minus one, and
        /// the list must exist.
        /// </summary>
        public string GetSavedEmail(int index)
        {
            return _localData.savedEmails[index].email;
        }

        /// <summary>
        /// Precondition: the email is in the saved list. For an unknown email FirstOrDefault yields
        /// null, and reading its token then throws.
        /// </summary>
        public string GetSavedEmailToken(string email)
        {
            return _localData.savedEmails.FirstOrDefault((a) => a.email == email).token;
        }

        /// <summary>
        /// Emails stay unique in the list: a known email only has its token replaced, and the file
        /// is rewritten only when something changed. Example: adding email E with token T1 twice
        /// writes once, and adding E with T2 afterwards updates the entry in place and writes
        /// again.
        /// </summary>
        public void AddSavedEmail(string email, string token)
        {
            if (_localData.savedEmails == null)
            {
                _localData.savedEmails = new List<SavedEmail>();
            }

            var savedEmail = _localData.savedEmails.FirstOrDefault((a) => a.email == email);

            if (savedEmail != null)
            {
                if (savedEmail.token != token)
                {
                    savedEmail.token = token;
                    WriteLocalData();
                }
            }
            else
            {
                _localData.savedEmails.Add(new SavedEmail
                {
                    email = email,
                    token = token
                });
                WriteLocalData();
            }
        }

        public void RemoveSavedEmail(string email)
        {
            if (_localData.savedEmails != null)
            {
                // RemoveAll drops every entry with that email. The file is rewritten only when at
                // least one entry went, so removing an unknown email costs no disk write.
                var removed = _localData.savedEmails.RemoveAll((a) => a.email == email);
                
                if (removed > 0)
                {
                    WriteLocalData();
                }
            }
        }

        public SavedCodeRequest GetCodeRequest()
        {
            return _localData.codeRequest;
        }

        public void SaveCodeRequest(SavedCodeRequest codeRequest)
        {
            _localData.codeRequest = codeRequest;
            WriteLocalData();
        }

        public void RemoveCodeRequest()
        {
            _localData.codeRequest = null;
            WriteLocalData();
        }

        private void ReadLocalData()
        {
            if (File.Exists(_filePath))
            {
                try
                {
                    // The file is decrypted to a JSON string and then deserialized. A wrong key, a
                    // corrupt file or bad JSON throws and lands in the catch, which logs the error
                    // and leaves both the file and the in-memory value untouched.
                    var encryptedBytes = File.ReadAllBytes(_filePath);
                    var dataJsonString = _encryptor.Decrypt(encryptedBytes);
                    _localData = JsonConvert.DeserializeObject<DorberoIdLocalData>(dataJsonString);
                }
                catch (System.Exception e)
                {
                    DorberoIdDebug.LogError($"Cann't parse DorberoId locald data. {e.Message}");
                }
            }
            else
            {
                // First run: legacy PlayerPrefs data is migrated, and the subdirectory is created
                // because File.WriteAllBytes does not create folders. The result is then written
                // so that later launches take the file branch.
                MigrateFromPlayerPrefs();
                CreateLocalDirectory();
                WriteLocalData();
            }
        }

        private void MigrateFromPlayerPrefs()
        {
            // Each legacy key is read as JSON and deleted; a missing or unparsable key yields null
            // for that field.
            _localData.account = ReadAndDeletePlayerPrefs<SavedAccount>("dorbero_id_current_account");
            _localData.savedEmails = ReadAndDeletePlayerPrefs<List<SavedEmail>>("dorbero_id_saved_emails");
            _localData.codeRequest = ReadAndDeletePlayerPrefs<SavedCodeRequest>("dorbero_id_saved_code_request");
            // Saving PlayerPrefs makes the deletions persist, so a later migration run finds no
            // legacy keys and the fields stay null.
            PlayerPrefs.Save();
        }

        private void CreateLocalDirectory()
        {
            var directoryPath = Path.GetDirectoryName(_filePath);
            if (!Directory.Exists(directoryPath))
            {
                Directory.CreateDirectory(directoryPath);
            }
        }

        private void WriteLocalData()
        {
            // The whole object is serialized and overwrites the file, so each write fully replaces
            // the previous contents.
            var dataJsonString = JsonConvert.SerializeObject(_localData);
            var encryptedBytes = _encryptor.Encrypt(dataJsonString);

            File.WriteAllBytes(_filePath, encryptedBytes);
        }

        private T ReadAndDeletePlayerPrefs<T>(string key)
        {
            // The key is deleted even when its value failed to parse, so unreadable legacy data is
            // dropped and not retried.
            var value = ReadPlayerPrefs<T>(key);

            PlayerPrefs.DeleteKey(key);

            return value;
        }

        private T ReadPlayerPrefs<T>(string key)
        {
            // With null as the default, a missing key skips parsing and falls through to
            // default(T).
            var valueJsonString = PlayerPrefs.GetString(key, null);

            if (valueJsonString != null)
            {
                try
                {
                    return JsonConvert.DeserializeObject<T>(valueJsonString);
                }
                catch
                {
                    Debug.LogErrorFormat("Cann't parse value", key);
                }
            }

            return default(T);
        }
    }
}
