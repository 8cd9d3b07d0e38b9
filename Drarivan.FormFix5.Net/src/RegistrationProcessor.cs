using System;

using Drarivan.FormFixSdk;

namespace Drarivan.FormFixSdk
{
    /// <summary>
    /// Used to obtain a <see cref="RegistrationResult"/> object by performing registration of a <see cref="FormImage"/> object to <see cref="FormModel"/> or <see cref="FormImage"/> objects.
    /// </summary>
    /// <remarks>Use instances of this class created with the <see cref="FormFix"/> class to perform registration of a form image to a model or another form image.
    /// 
    /// Each registration operation returns a new <see cref="RegistrationResult"/> object.
    /// 
    /// If automatic alignment is enabled with the <see cref="RegistrationProcessor.AutoAlign"/> property and a registration operation succeeds, the registered image is aligned in place before the registration result is returned.
    /// 
    /// If automatic alignment is disabled (set to <b>false</b>), the registered image is left unchanged. An aligned version of the image can be obtained later with the <see cref="RegistrationResult.AlignImage(FormImage)"/> method.
    /// </remarks>
    public class RegistrationProcessor : IDisposable
    {
        /// <summary>
        /// The workspace supplies the worker handle for the native processor. It is also handed to
        /// every RegistrationResult this instance creates.
        /// </summary>
        private readonly FormFix workspace;
        /// <summary>
        /// Native processor object. It is created in the constructor and released by Dispose, after
        /// which it is null.
        /// </summary>
        private SatelliteHandle pObject = null;

        private bool autoAlign = false;

        /// <summary>
        /// Initializes a new instance of the <see cref="RegistrationProcessor"/> class, using the specified <see cref="FormFix"/> object.
        /// </summary>
        /// <param name="workspace">The workspace (<see cref="FormFix"/> object) to use when creating the <see cref="RegistrationResult"/> objects which will hold the registration operations results.</param>
        /// <exception cref="FormFixException">The <see cref="FormFixException.Error"/> property of the exception is not <see cref="FormFixErrors.NoError"/>.</exception>
        public RegistrationProcessor(FormFix workspace)
        {
            this.workspace = workspace;

            ErrorInfo errorInfo = new ErrorInfo();
            try
            {
                // The worker fills pObject through the out parameter. A nonzero return code means
                // failure, with the details in errorInfo. If this throws, the finalizer can still
                // run on the partly built instance, which is why Dispose accepts a null or invalid
                // handle.
                int retCode = Drarivan.FormFixSdk.WorkerImports.WorkerRegistrationProcessor_Constructor(workspace.Worker, out pObject, errorInfo);
                if (retCode != 0)
                {
                    FormFixException.ThrowErrorInfo(errorInfo);
                }
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Performs registration to obtain a <see cref="RegistrationResult"/> object with information which can be used to identify the form to which the processed image corresponds, or to extract data.
        /// </summary>
        /// <param name="imageToRegister">The <see cref="FormImage"/> object representing the processed form image to register to the <paramref name="model"/>.</param>
        /// <param name="model">The <see cref="FormModel"/> object to which the <paramref name="imageToRegister"/> will be fit during the registration operation.</param>
        /// <returns>The <see cref="RegistrationResult"/> object resulting from the fitting of the <paramref name="imageToRegister"/> to the <paramref name="model"/>.
        /// If automatic alignment is enabled (with the <see cref="RegistrationProcessor.AutoAlign"/> property) and the registration succeeded, the <paramref name="imageToRegister"/> has been aligned in place.
        /// If automatic alignment is not enabled, an aligned version of the registered image can be obtained through the <see cref="RegistrationResult.AlignImage(FormImage)"/> method.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="imageToRegister"/> is a null reference (<b>Nothing</b> in Visual Basic).</exception>
        /// <exception cref="ArgumentException">There is no image data stored within the supplied <see cref="FormImage"/> object. It might be that no image data has been imported to the <see cref="FormImage"/> object, or that image data has been released by passing the value <b>true</b> to one of the following methods: <see cref="FormImage.ToHdib"/>, <see cref="FormImage.ToHbitmap"/>, <see cref="FormImage.ToBitmap()"/> or <see cref="FormImage.ToImage"/>.</exception>
        /// <exception cref="FormFixException">The <see cref="FormFixException.Error"/> property of the exception is not <see cref="FormFixErrors.NoError"/> .</exception>
        public RegistrationResult RegisterToModel(FormImage imageToRegister, FormModel model)
        {
            // Check parameters
            if (imageToRegister == null)
            {
                throw new System.ArgumentNullException("imageToRegister", "The argument must not have a null value.");
            }
            // Arguments are checked before any native result object is allocated, so a rejected
            // call leaves nothing to dispose.
            if (!imageToRegister.IsImagePresent)
            {
                throw new System.ArgumentException("There is no image data stored within the supplied FormImage object. It might be that no image data has been imported to the FormImage object, or that image data has been released by passing the value 'true' to one of the following methods: ToHdib(), ToHbitmap(), ToBitmap(), or ToImage().", "imageToRegister");
            }

            // The result must be created before the native call because the worker writes into its
            // handle. On any failure below it is disposed before rethrowing, so the caller never
            // receives a half-filled result.
            RegistrationResult regResult = new RegistrationResult(workspace);
            try
            {
                ErrorInfo errorInfo = new ErrorInfo();
                int retCode = Drarivan.FormFixSdk.WorkerImports.WorkerRegistrationProcessor_RegisterToModel(pObject, regResult.pObject, imageToRegister.pObject, model.pObject, errorInfo);
                if (retCode != 0)
                {
                    FormFixException.ThrowErrorInfo(errorInfo);
                }

                // The setter clears automatic disposal, so the result only references the caller's
                // model and never disposes it. The model must stay alive while the result is used
                // for alignment, since alignment reads its size and resolution.
                regResult.FormModel = model;
            }
            catch (Exception)
            {
                regResult.Dispose();
                throw;
            }

            // Alignment runs only after the result is complete and only on success. Any other
            // state leaves the image unchanged.
            if (autoAlign && (regResult != null) && (regResult.State == RegistrationState.Successful))
            {
                // Passing the same image as source and destination aligns it in place to the
                // model's size and resolution.
                regResult.AlignImage(imageToRegister, imageToRegister);
            }

            return regResult;
        }


        /// <summary>
        /// Performs registration to obtain a <see cref="RegistrationResult"/> object with information which can be used to identify the form to which the processed image corresponds, or to extract data.
        /// </summary>
        /// <param name="imageToRegister">The <see cref="FormImage"/> object representing the processed form image to register to the <paramref name="modelImage"/> which is provided as the second parameter. This image is known as "the registered image".</param>
        /// <param name="modelImage">The <see cref="FormImage"/> object corresponding to the image of the form model to which the <paramref name="imageToRegister"/> will be fit during the registration operation.</param>
        /// <returns>The registration results of the registration, stored in a <see cref="RegistrationResult"/> object.
        /// If automatic alignment is enabled (with the <see cref="RegistrationProcessor.AutoAlign"/> property) and the registration succeeded, the <paramref name="imageToRegister"/> has been aligned in place.
        /// If automatic alignment is not enabled, an aligned version of the registered image can be obtained through the <see cref="RegistrationResult.AlignImage(FormImage)"/> method.
        /// </returns>
        /// <exception cref="ArgumentNullException"><paramref name="imageToRegister"/> is a null reference (<b>Nothing</b> in Visual Basic), or <paramref name="modelImage"/> is a null reference (<b>Nothing</b> in Visual Basic).</exception>
        /// <exception cref="ArgumentException">There is no image data stored within either the <paramref name="imageToRegister"/> or the <paramref name="modelImage"/> supplied <see cref="FormImage"/> objects. It might be that no image data has been imported to the <see cref="FormImage"/> objects, or that image data has been released by passing the value <b>true</b> to one of the following methods: <see cref="FormImage.ToHdib"/>, <see cref="FormImage.ToHbitmap"/>, <see cref="FormImage.ToBitmap()"/> or <see cref="FormImage.ToImage"/>.</exception>
        /// <exception cref="FormFixException">The <see cref="FormFixException.Error"/> property of the exception is not <see cref="FormFixErrors.NoError"/> .</exception>
        /// <remarks>This method performs registration of a form image to another form image used as the model. 
        /// The returned registration result holds its own copy of the model image, which is released when the registration result is disposed.
        /// 
        /// Automatic alignment, if set with the <see cref="RegistrationProcessor.AutoAlign"/> property, is applied only to registration operations performed while it is enabled. The value of the <see cref="RegistrationProcessor.AutoAlign"/> property may be changed after a registration operation and before another without the change having any effect on the first registration result.
        /// </remarks>
        public RegistrationResult RegisterToImage(FormImage imageToRegister, FormImage modelImage)
        {
            // Check parameters
            if (imageToRegister == null)
            {
                throw new System.ArgumentNullException("imageToRegister", "The argument must not have a null value.");
            }
            if (!imageToRegister.IsImagePresent)
            {
                throw new System.ArgumentException("There is no image data stored within the supplied FormImage object. It might be that no image data has been imported to the FormImage object, or that image data has been released by passing the value 'true' to one of the following methods: ToHdib(), ToHbitmap(), ToBitmap(), or ToImage().", "imageToRegister");
            }
            if (modelImage == null)
            {
                throw new System.ArgumentNullException("modelImage", "The argument must not have a null value.");
            }
            if (!modelImage.IsImagePresent)
            {
                throw new System.ArgumentException("There is no image data stored within the supplied FormImage object. It might be that no image data has been imported to the FormImage object, or that image data has been released by passing the value 'true' to one of the following methods: ToHdib(), ToHbitmap(), ToBitmap(), or ToImage().", "modelImage");
            }

            // Same order as in RegisterToModel: the native result must exist before the worker can
            // fill it.
            RegistrationResult regResult = new RegistrationResult(workspace);

            try
            {
                ErrorInfo errorInfo = new ErrorInfo();
                int retCode = Drarivan.FormFixSdk.WorkerImports.WorkerRegistrationProcessor_RegisterToImage(pObject, regResult.pObject, imageToRegister.pObject, modelImage.pObject, errorInfo);
                if (retCode != 0)
                {
                    FormFixException.ThrowErrorInfo(errorInfo);
                }

                // Here the result owns a new model built from a copy of modelImage, so it does not
                // depend on the caller's image and disposes the model itself. The ownership flag
                // is set before the copy, so if copying throws, disposing the result also releases
                // the new model.
                regResult.SetAutoDisposeFormModel(new FormModel(workspace));
                regResult.FormModel.SetToCopyOfImage(modelImage);
            }
            catch (Exception)
            {
                regResult.Dispose();
                throw;
            }

            if (autoAlign && (regResult != null) && (regResult.State == RegistrationState.Successful))
            {
                regResult.AlignImage(imageToRegister, imageToRegister);
            }

            return regResult;
        }


        /// <summary>
        /// Gets or sets a value indicating whether to perform automatic alignment of the registered image in the next registration operations.
        /// </summary>
        /// <value><b>true</b> to perform automatic alignment after successful registration; otherwise <b>false</b>.
        /// The default is <b>false</b> (doesn't perform automatic alignment).
        /// </value>
        /// <remarks>When enabled, the <see cref="RegistrationProcessor.RegisterToModel"/> and <see cref="RegistrationProcessor.RegisterToImage"/> methods align the registered image in place after a successful registration.
        /// See the <see cref="RegistrationProcessor"/> class remarks for more information regarding automatic alignment.</remarks>
        public bool AutoAlign
        {
            get
            {
                return autoAlign;
            }
            set
            {
                // The flag is read once per registration call, so a change affects only later
                // registrations and never a result already returned.
                if (value != autoAlign)
                {
                    autoAlign = value;
                }
            }
        }



        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="RegistrationProcessor"/> and optionally releases the managed resources.
        /// </summary>
        /// <param name="disposing"><b>true</b> to release both managed and unmanaged resources; <b>false</b> to release only unmanaged resources.</param>
        protected virtual void Dispose(bool disposing)
        {
            // The handle is released at most once. The null, invalid and closed checks make a
            // repeated Dispose, or finalization after an explicit Dispose, do nothing.
            if (pObject != null && !pObject.IsInvalid && !pObject.IsClosed)
            {
                pObject.Dispose();
                pObject = null;
            }
        }

        /// <summary>
        /// Releases all the resources used by this <see cref="RegistrationProcessor"/>.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // Call SupressFinalize in case a subclass implements a destructor
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the unmanaged resources used by the <see cref="RegistrationProcessor"/>.
        /// </summary>
        ~RegistrationProcessor()
        {
            // Dispose of none-managed resources only
            Dispose(false);
        }
    }
}
