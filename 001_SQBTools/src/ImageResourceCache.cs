using System;
using System.Collections;
using System.Drawing;
using System.IO;
using System.Reflection;

internal class ImageResourceCache
{
    private readonly Assembly _source;
    
    private readonly IDictionary _cache;
    
    private static IDictionary _cachedInstances;

    /// <summary>
    /// Gets the specified image.
    /// </summary>
    /// <param name="key">The resource name key.</param>
    /// <returns>The <see cref="System.Drawing.Image"/>.</returns>
    /// <exception cref="T:System.NullReferenceException">
    /// Thrown if <paramref name="key"/> resource cannot be found in the assembly sources manifest.
    /// </exception>
    public Image GetImage(string key)
    {
        return this.LoadImage(key);
    }

    /// <summary>
    /// Gets the instance.
    /// </summary>
    /// <param name="sourceAssembly">The source assembly.</param>
    /// <returns>The <see cref="ImageResourceCache"/> handler to extract embedded assembly manifest images.</returns>
    public static ImageResourceCache ForAssembly(Assembly sourceAssembly)
    {
        // Locks on the type object so that two threads asking for the same assembly get one shared
        // instance.
        lock (typeof (ImageResourceCache))
        {
            if (_cachedInstances == null)
            {
                _cachedInstances = new Hashtable();
            }

            // Keyed by Assembly; instances are never removed and live as long as the process.
            var instance = (ImageResourceCache) (_cachedInstances[sourceAssembly]);
            if (instance == null)
            {
                instance = new ImageResourceCache(sourceAssembly);
                _cachedInstances[sourceAssembly] = instance;
            }

            return instance;
        }
    }

    /// <summary>
    /// A new instance of the <see cref="ImageResourceCache"/> class.
    /// </summary>
    /// <param name="source">The source.</param>
    protected ImageResourceCache(Assembly source)
    {
        this._source = source;
        this._cache = new Hashtable();
    }

    /// <summary>
    /// Gets the specified embedded assemblies resource using the resource name.
    /// </summary>
    /// <param name="key">The resource name key.</param>
    /// <returns>The <see cref="System.Drawing.Image"/></returns>
    /// <exception cref="NullReferenceException">Thrown if the <paramref name="key"/> resource
    /// cannot be found in the assembly sources manifest.</exception>
    public Image LoadImage(string key)
    {
        // Locking per instance keeps two callers from loading the same resource twice.
        lock (this)
        {
            var image = (Image) (this._cache[key]);
            if (image == null)
            {
                // Key is the full manifest resource name, including its namespace prefix. Loaded
                // images are cached for good and shared between callers, so they must not be
                // disposed.
                Stream stream = this._source.GetManifestResourceStream(key);
                if (stream != null)
                {
                    // The stream stays open because GDI+ may read from it later; it is not
                    // disposed.
                    image = Image.FromStream(stream);
                    this._cache[key] = image;
                }
            }

            if (image == null)
            {
                // A missing resource is reported as NullReferenceException, not as a null return;
                // callers that catch must expect that type.
                throw new NullReferenceException(
                    string.Format("The requested resource image {0} could not be loaded from assembly {1}",
                                  key, this._source.FullName));
            }

            return image;
        }
    }
}
