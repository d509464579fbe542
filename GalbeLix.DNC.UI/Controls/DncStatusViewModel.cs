/*
 * Turns one DncListStatus into a message and an icon that a view can bind to. Both properties
 * switch over the same three values. Any other value, such as an integer cast to the enum, throws
 * ArgumentException on read.
 */
using System;
using System.Reflection;
using System.Windows.Media;

namespace GalbeLix.DNC.UI.Controls
{
    public class DncStatusViewModel
    {
        /// <summary>
        /// Fixed at construction, so a status change needs a new instance, which
        /// DncStatusViewConverter provides on each conversion.
        /// </summary>
        private readonly DncListStatus _status;

        public DncStatusViewModel(DncListStatus status)
        {
            _status = status;
        }

        public string StatusText
        {
            get
            {
                switch (_status)
                {
                    case DncListStatus.NoListsFound:
                        return "No Do Not Call lists were found. Click the maintenance tab.";
                    case DncListStatus.AllListsUpToDate:
                        return "All Do Not Call lists are up to date.";
                    case DncListStatus.NotAllListsUpToDate:
                        return "At least one Govt list is expired. Click the maintenance tab.";
                    default:
                        throw new ArgumentException();
                }
            }
        }

        public ImageSource StatusImage
        {
            get
            {
                switch (_status)
                {
                    case DncListStatus.NoListsFound:
                        // Each read calls ImageUtilities again with the executing assembly's short
                        // name and a resource path; nothing is cached in this class.
                        return ImageUtilities.GetImageSourceFromResource(Assembly.GetExecutingAssembly().GetName().Name, "Resources/info.png");
                    case DncListStatus.AllListsUpToDate:
                        return ImageUtilities.GetImageSourceFromResource(Assembly.GetExecutingAssembly().GetName().Name, "Resources/hand_thumbsup.png");
                    case DncListStatus.NotAllListsUpToDate:
                        return ImageUtilities.GetImageSourceFromResource(Assembly.GetExecutingAssembly().GetName().Name, "Resources/hand_thumbsdown.png");
                    default:
                        throw new ArgumentException();
                }
            }
        }
    }
}
