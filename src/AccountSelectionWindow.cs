using System;
using UnityEngine;
using UnityEngine.UI;

namespace BackOfficeSDK
{
    /// <summary>
    /// Lists the saved accounts, one AccountView each, and offers connecting another account.
    /// </summary>
    internal class AccountSelectionWindow : Window, IAccountSelectionWindow
    {
        public event Action<string> SelectAccountButtonClickEvent;
        public event Action<string> RemoveAccountButtonClickEvent;
        public event Action ConnectAccountButtonClickEvent;

        [SerializeField]
        private AccountView _accountViewPrefab;

        [SerializeField]
        private RectTransform _accountsContainer;

        [SerializeField]
        private Button _connectAccountButton;

        private ObjectPool<AccountView> _accountViewPool;

        public override void Open()
        {
            base.Open();

            // The state adds every saved account after each Open. A sign-in through a saved account
            // leaves its view loading and the buttons locked, so both are reset here.
            _accountViewPool.FreeAll();
            foreach (var view in _accountViewPool.GetAll())
            {
                view.FinishLoading();
            }
            EnableButtons(true);
        }

        public void AddSavedAccount(string email)
        {
            // A freed view is reused before a new one is instantiated. Adding the same e-mail
            // twice makes two views, but GetAccountView finds only one.
            var view = _accountViewPool.GetFreeOrCreateNew(_accountsContainer);

            view.SetEmail(email);
        }

        public void RemoveSavedAccount(string email)
        {
            _accountViewPool.FreeObject(GetAccountView(email));
        }

        public void StartAccountLoading(string email)
        {
            GetAccountView(email).StartLoading();

            // Every row's buttons and the connect button lock together, so one saved-account
            // sign-in runs at a time until FinishAccountLoading.
            EnableButtons(false);
        }

        public void FinishAccountLoading(string email)
        {
            GetAccountView(email).FinishLoading();

            EnableButtons(true);
        }

        private void Awake()
        {
            _connectAccountButton.onClick.AddListener(ConnectAccountButtonClick);

            // Events are subscribed only when a view is first created. A reused view keeps them,
            // so reuse must not subscribe again.
            _accountViewPool = new ObjectPool<AccountView>(p =>
            {
                var view = Instantiate(_accountViewPrefab, p, false);
                view.AccountSelectButtonClickEvent += SelectAccountButtonClick;
                view.AccountRemoveButtonClickEvent += RemoveAccountButtonClick;

                return view;
            });
        }

        private AccountView GetAccountView(string email)
        {
            // E-mails are compared exactly, so case or spacing differences find no view.
            return _accountViewPool.FindActiveObject(a => a.Email == email);
        }

        private void EnableButtons(bool value)
        {
            _connectAccountButton.interactable = value;

            foreach (var view in _accountViewPool.GetAll())
            {
                view.EnableButtons(value);
            }
        }

        private void SelectAccountButtonClick(string email)
        {
            if (SelectAccountButtonClickEvent != null)
            {
                SelectAccountButtonClickEvent(email);
            }
        }

        private void RemoveAccountButtonClick(string email)
        {
            if (RemoveAccountButtonClickEvent != null)
            {
                RemoveAccountButtonClickEvent(email);
            }
        }

        private void ConnectAccountButtonClick()
        {
            if (ConnectAccountButtonClickEvent != null)
            {
                ConnectAccountButtonClickEvent();
            }
        }
    }
}
