using System;
using System.Collections.Generic;
using System.Linq;

namespace CommonSources
{
    /// <summary>
    /// Collage ("shuffle") layout of one page. The page is cut into as many cells as images were
    /// added, by splitting the largest cell again and again along its longer side at a random
    /// point, so every calculation gives a new arrangement. Each image then goes into a cell,
    /// turned by 90 degrees when that fits the cell's shape better. In landscape mode the cells
    /// are laid out for the page turned on its side and given back in page coordinates, with the
    /// images turned along.
    /// </summary>
    public class CollageSetting
    {
        public enum COLLAGE_TYPE_N
        {
            COLLAGE_TYPE_8,
            COLLAGE_TYPE_20,
            COLLAGE_TYPE_MAX,
        }

        public enum ERROR_T
        {
            ERROR_SUCCESS,
            ERROR_INVALID_PARAMETER,
            ERROR_INVALID_STATE,
            ERROR_TOO_MANY_IMAGES,
            ERROR_NOT_FOUND,
        }

        private class ImageEntry
        {
            public uint Id;
            public uint Width;
            public uint Height;
            public uint Weight;
            public int X;
            public int Y;
            public uint LayoutWidth;
            public uint LayoutHeight;
            public uint Orientation;
        }

        private struct Cell
        {
            public double X;
            public double Y;
            public double Width;
            public double Height;
            public double Weight;
        }

        /// <summary>
        /// Gap between cells and around the page, as a share of the page's shorter side.
        /// </summary>
        private const double GapRatio = 0.015;

        /// <summary>
        /// A cut is moved off the point the weights give by up to this share of it, either way.
        /// </summary>
        private const double SplitJitter = 0.3;

        private static readonly Random _random = new Random();

        private COLLAGE_TYPE_N _collageType = COLLAGE_TYPE_N.COLLAGE_TYPE_MAX;
        private bool _isLandscape;
        private uint _pageWidth;
        private uint _pageHeight;
        private bool _isPageInitialized;
        private bool _isCalculated;
        private readonly List<ImageEntry> _images = new List<ImageEntry>();

        /// <summary>
        /// Images one page of the type can hold; 0 for an unknown type.
        /// </summary>
        public static int GetPageLayoutableImageCount(COLLAGE_TYPE_N type)
        {
            switch (type)
            {
                case COLLAGE_TYPE_N.COLLAGE_TYPE_8: return 8;
                case COLLAGE_TYPE_N.COLLAGE_TYPE_20: return 20;
                default: return 0;
            }
        }

        public ERROR_T SetCollageType(COLLAGE_TYPE_N type)
        {
            if (GetPageLayoutableImageCount(type) <= 0) return ERROR_T.ERROR_INVALID_PARAMETER;
            _collageType = type;
            return ERROR_T.ERROR_SUCCESS;
        }

        /// <summary>
        /// Starts a new page and forgets the images of the previous one.
        /// </summary>
        public ERROR_T InitializeCollagePrint(bool isLandscape, uint pageWidth, uint pageHeight)
        {
            if (_collageType == COLLAGE_TYPE_N.COLLAGE_TYPE_MAX) return ERROR_T.ERROR_INVALID_STATE;
            if (pageWidth == 0 || pageHeight == 0) return ERROR_T.ERROR_INVALID_PARAMETER;
            _isLandscape = isLandscape;
            _pageWidth = pageWidth;
            _pageHeight = pageHeight;
            _images.Clear();
            _isPageInitialized = true;
            _isCalculated = false;
            return ERROR_T.ERROR_SUCCESS;
        }

        /// <summary>
        /// Adds an image by id with its upright size. The weight sets the image's share of the
        /// page against the others (1 for an equal share).
        /// </summary>
        public ERROR_T AddCollageImage(uint id, uint width, uint height, uint weight)
        {
            if (!_isPageInitialized) return ERROR_T.ERROR_INVALID_STATE;
            if (width == 0 || height == 0 || weight == 0) return ERROR_T.ERROR_INVALID_PARAMETER;
            if (_images.Any(x => x.Id == id)) return ERROR_T.ERROR_INVALID_PARAMETER;
            if (_images.Count >= GetPageLayoutableImageCount(_collageType)) return ERROR_T.ERROR_TOO_MANY_IMAGES;
            _images.Add(new ImageEntry { Id = id, Width = width, Height = height, Weight = weight });
            _isCalculated = false;
            return ERROR_T.ERROR_SUCCESS;
        }

        /// <summary>
        /// Lays out the images added since InitializeCollagePrint.
        /// </summary>
        public ERROR_T CalculateCollageLayoutWithCheckResult()
        {
            if (!_isPageInitialized || _images.Count == 0) return ERROR_T.ERROR_INVALID_STATE;

            // The cells are laid out on the page as it is seen: on its side in landscape mode.
            double viewWidth = _isLandscape ? _pageHeight : _pageWidth;
            double viewHeight = _isLandscape ? _pageWidth : _pageHeight;
            double gap = Math.Min(viewWidth, viewHeight) * GapRatio;

            var cells = SplitCells(new Cell
            {
                X = gap,
                Y = gap,
                Width = viewWidth - gap * 2,
                Height = viewHeight - gap * 2,
                Weight = _images.Sum(x => (double)x.Weight),
            }, _images.Select(x => (double)x.Weight).ToList(), gap);

            // Wide images go to wide cells and tall ones to tall cells: both lists are sorted by
            // shape and matched in order, after a random shuffle so equal shapes swap places.
            var images = _images.OrderBy(x => _random.Next()).OrderBy(x => (double)x.Width / x.Height).ToList();
            var orderedCells = cells.OrderBy(x => x.Width / x.Height).ToList();

            for (int i = 0; i < images.Count; i++)
            {
                var image = images[i];
                var cell = orderedCells[i];
                bool isImageWide = image.Width >= image.Height;
                bool isCellWide = cell.Width >= cell.Height;
                uint orientation = isImageWide == isCellWide ? 0u : 90u;

                int x = (int)Math.Round(cell.X);
                int y = (int)Math.Round(cell.Y);
                int w = (int)Math.Round(cell.Width);
                int h = (int)Math.Round(cell.Height);
                if (_isLandscape)
                {
                    // Turn the cell from the sideways view back onto the page (90 degrees
                    // clockwise), and turn the image with it.
                    int pageX = (int)_pageWidth - (y + h);
                    int pageY = x;
                    x = pageX;
                    y = pageY;
                    int t = w; w = h; h = t;
                    orientation = (orientation + 90) % 360;
                }
                image.X = x;
                image.Y = y;
                image.LayoutWidth = (uint)Math.Max(1, w);
                image.LayoutHeight = (uint)Math.Max(1, h);
                image.Orientation = orientation;
            }
            _isCalculated = true;
            return ERROR_T.ERROR_SUCCESS;
        }

        /// <summary>
        /// The cell of an image in page coordinates and its turn in degrees (0, 90, 180 or 270).
        /// </summary>
        public ERROR_T GetCollageLayout(uint id, ref int x, ref int y, ref uint width, ref uint height, ref uint orientation)
        {
            if (!_isCalculated) return ERROR_T.ERROR_INVALID_STATE;
            var image = _images.FirstOrDefault(i => i.Id == id);
            if (image == null) return ERROR_T.ERROR_NOT_FOUND;
            x = image.X;
            y = image.Y;
            width = image.LayoutWidth;
            height = image.LayoutHeight;
            orientation = image.Orientation;
            return ERROR_T.ERROR_SUCCESS;
        }

        /// <summary>
        /// Cuts the area into one cell per weight. The cell with the most weight is cut across its
        /// longer side; its weights are shared between the two parts and the cut falls where the
        /// parts' weights say, moved by a random amount.
        /// </summary>
        private static List<Cell> SplitCells(Cell area, List<double> weights, double gap)
        {
            var pending = new List<KeyValuePair<Cell, List<double>>> { new KeyValuePair<Cell, List<double>>(area, weights) };
            var result = new List<Cell>();
            while (pending.Count > 0)
            {
                var item = pending.OrderByDescending(x => x.Key.Width * x.Key.Height).First();
                pending.Remove(item);
                var cell = item.Key;
                var cellWeights = item.Value;
                if (cellWeights.Count <= 1)
                {
                    result.Add(cell);
                    continue;
                }

                int firstCount = cellWeights.Count / 2;
                if (cellWeights.Count % 2 != 0 && _random.Next(2) == 0) firstCount++;
                var firstWeights = cellWeights.Take(firstCount).ToList();
                var secondWeights = cellWeights.Skip(firstCount).ToList();
                double share = firstWeights.Sum() / cellWeights.Sum();
                double ratio = share * (1 + (_random.NextDouble() * 2 - 1) * SplitJitter);
                ratio = Math.Max(0.15, Math.Min(0.85, ratio));

                Cell first, second;
                if (cell.Width >= cell.Height)
                {
                    double w1 = (cell.Width - gap) * ratio;
                    first = new Cell { X = cell.X, Y = cell.Y, Width = w1, Height = cell.Height };
                    second = new Cell { X = cell.X + w1 + gap, Y = cell.Y, Width = cell.Width - gap - w1, Height = cell.Height };
                }
                else
                {
                    double h1 = (cell.Height - gap) * ratio;
                    first = new Cell { X = cell.X, Y = cell.Y, Width = cell.Width, Height = h1 };
                    second = new Cell { X = cell.X, Y = cell.Y + h1 + gap, Width = cell.Width, Height = cell.Height - gap - h1 };
                }
                first.Weight = firstWeights.Sum();
                second.Weight = secondWeights.Sum();
                pending.Add(new KeyValuePair<Cell, List<double>>(first, firstWeights));
                pending.Add(new KeyValuePair<Cell, List<double>>(second, secondWeights));
            }
            return result;
        }
    }
}
