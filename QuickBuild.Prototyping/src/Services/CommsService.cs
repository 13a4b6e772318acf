/*
 * Opens the first installed communication card at construction and exposes the card and its
 * discrete I/O. When setup throws, it records a reason instead. The availability flags and card
 * details read the stored fields null-safely, so they report false or null when no card was
 * opened.
 */
using System;
using System.Composition;
using System.Threading.Tasks;
using Cognex.Vision.Comm;
using QuickBuild.Prototyping.Services;

namespace QuickBuild.Prototyping.Services
{
    [Export(typeof(ICommsService))]
    public class CommsService : ICommsService
    {
        private CommCard _commCard;
        private Cognex.Vision.Comm.Dio _dio;
        /// <summary>
        /// Set only once a card has been stored, so with zero cards it stays false.
        /// </summary>
        private bool _cardInitialized;
        /// <summary>
        /// Keeps the enum's default value unless setup throws, including when no card is present.
        /// </summary>
        private CommCardErrorConstants _errorConstant;

        public CommsService()
        {
            InitializeCommCard();
        }

        #region Hardware Properties

        private CommCard CommCard => _commCard;

        public bool DioAvailable => DiscreteIo != null;

        public bool CommCardAvailable => CommCard != null;

        public Cognex.Vision.Comm.Dio DiscreteIo => _dio;

        public string SerialNumber => CommCard?.SerialNumber;

        public string DeviceName => CommCard?.Name;

        public string FirmwareVersion => CommCard?.FirmwareVersionString;

        public CommCardErrorConstants ErrorConstants => _errorConstant;

        #endregion Hardware Properties

        #region Public Methods

        /// <summary>
        /// Initialize CommCard. This must be done only once.
        /// </summary>
        private void InitializeCommCard()
        {
            // After a card has been stored, later calls do nothing.
            if (_commCard == null && !_cardInitialized)
            {
                try
                {
                    var commCards = new CommCardReadOnlyCollection();
                    // With no cards installed, nothing is stored and no error is recorded, so
                    // CommCardAvailable is false while ErrorConstants keeps its default.
                    if (commCards.Count > 0)
                    {
                        _commCard = commCards[0];
                        // Reuses the card's active discrete I/O when it has one, and creates one
                        // otherwise.
                        _dio = _commCard.DiscreteIOAccess.GetActiveDiscreteIO() ?? _commCard?.DiscreteIOAccess.CreateDiscreteIO();
                        _cardInitialized = true;
                    }
                }
                catch (CommException ex)
                {
                    // Both fields are cleared, so the availability properties report false even if
                    // the card was stored just before the failure.
                    _commCard = null;
                    _dio = null;

                    // Two specific failure codes are mapped to their own constants; any other code
                    // becomes Unknown.
                    switch (ex.Code)
                    {
                        case CommExceptionCodes.ErrorHardwareInUse:
                            _errorConstant = CommCardErrorConstants.HardwareInUse;
                            break;
                        case CommExceptionCodes.ErrorApplicationFirmwareInvalid:
                            _errorConstant = CommCardErrorConstants.IncompatibleFirmware;
                            break;
                        default:
                            _errorConstant = CommCardErrorConstants.Unknown;
                            break;
                    }
                }
                catch (Exception)
                {
                    _commCard = null;
                    _dio = null;
                    _errorConstant = CommCardErrorConstants.Unknown;
                }
            }
        }

        #endregion Public Methods

        #region IAppObjectService Implementation

        public void New()
        {
            throw new NotImplementedException();
        }

        public bool CanLoad(string workspacePath)
        {
            throw new NotImplementedException();
        }

        public Task Load(string workspacePath)
        {
            throw new NotImplementedException();
        }

        public void Save(string workspacePath)
        {
            throw new NotImplementedException();
        }

        #endregion IAppObjectService Implementation


        public void Dispose()
        {
        }
    }
}
