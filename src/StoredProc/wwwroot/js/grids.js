// What the list pages share: the column models of the three kinds of rows and jqGrid's defaults.

function columns(names) {
    return names.split(' ').map((name, i) => ({ name: name, label: name.replace(/1$/, ''), key: i == 0, editable: i > 0 }));
}

var columnModels = {
    Product: columns('ProductID ProductName SupplierID CategoryID QuantityPerUnit UnitPrice UnitsInStock UnitsOnOrder ReorderLevel Discontinued'),
    Supplier: columns('SupplierID CompanyName ContactName ContactTitle Address City Region PostalCode Country Phone'),
    Category: columns('CategoryID CategoryName Description')
};
$.extend(columnModels.Product[9], { edittype: 'checkbox', editoptions: { value: 'True:False' } });

// A grid of kind's rows (Product, Supplier or Category) from url, by default kind's GridData.
function grid(table, kind, url, options) {
    var $grid = $(table), param = name => $grid.jqGrid('getGridParam', name), full = data => data.length == param('rowNum');
    // Supplier's GridData answers with that page's array alone: there is a next page while pages come full.
    var supplierReader = {
        root: data => data,
        page: () => param('page'),
        total: data => param('page') + (full(data) ? 1 : 0),
        records: data => (param('page') - 1) * param('rowNum') + data.length + (full(data) ? 1 : 0)
    };
    return $grid.jqGrid($.extend({
        url: url || '/' + kind + '/GridData', datatype: 'json', colModel: columnModels[kind],
        jsonReader: $.extend({ repeatitems: kind == 'Product' }, kind == 'Supplier' ? supplierReader : {}),
        sortname: columnModels[kind][0].name, rowNum: 10, pager: true, viewrecords: true, autowidth: true,
        height: options && options.scroll ? 200 : 'auto'
    }, options));
}

// Tells the user when an answer says that the request failed.
function report(answer) {
    if (!answer || [answer.success, answer.message, answer.Success].includes(false))
        alert(answer && (answer.msg || answer.ErrorMessage) || 'The request failed.');
}

// Posts data to url, reports the answer and reloads the grid.
function send($grid, url, data, ajax) {
    $.ajax($.extend({ url: url, method: 'POST', data: data }, ajax))
        .done(report).fail(() => report(null)).always(() => $grid.trigger('reloadGrid'));
}

function button(text, $grid, click) {
    $('<button type="button">').text(text).click(click).insertAfter($grid.closest('.ui-jqgrid'));
}

// The button of a multi-select grid that deletes the selected rows, their ids joined by separator.
function multipleDelete($grid, kind, separator) {
    button('Delete selected', $grid, () =>
        send($grid, '/' + kind + '/DeleteMultiple', { ids: $grid.jqGrid('getGridParam', 'selarrrow').join(separator) }));
}

// A double click edits a row in place, "Add row" adds one; Enter sends it, as a JSON string, to ListInlineAdd or ListInlineUpdate.
function inline($grid, kind) {
    var save = id => {
        var model = {}, key = columnModels[kind][0].name;
        $.each($grid.jqGrid('getRowData', id), (name, value) => {
            if (value !== '' && !(id == 'new' && name == key))
                model[name] = /ID$|Price|Units|Level/.test(name) ? +value : name == 'Discontinued' ? value == 'True' : value;
        });
        send($grid, '/' + kind + (id == 'new' ? '/ListInlineAdd' : '/ListInlineUpdate'),
            JSON.stringify(JSON.stringify(model)), { contentType: 'application/json' });
    };
    var edit = id => $grid.jqGrid('editRow', id, { keys: true, url: 'clientArray', aftersavefunc: save });
    $grid.jqGrid('setGridParam', { ondblClickRow: edit });
    button('Add row', $grid, () => { $grid.jqGrid('addRowData', 'new', {}, 'first'); edit('new'); });
}

// Selecting a row fills the form; its buttons post the form's fields as JSON in serializedData.
function crudForm($grid, form) {
    $grid.jqGrid('setGridParam', {
        onSelectRow: id => $.each($.extend({ id: id }, $grid.jqGrid('getRowData', id)),
            (name, value) => $(form).find('[name="' + name + '"]').val(value))
    });
    $(form).submit(() => {
        var fields = [...new FormData(form)].filter(([name, value]) => value !== '' && name != 'serializedData');
        form.serializedData.value = JSON.stringify(Object.fromEntries(fields));
    });
}

// The product grid of a supplier or category (kind): empty until the function returned loads one.
function products(table, kind) {
    var $grid = grid(table, 'Product', null, { datatype: 'local' }), key = kind + 'ID';
    return id => $grid.jqGrid('setGridParam', { url: '/Product/GridDataBy' + key + '?' + key + '=' + id, datatype: 'json', page: 1 })
        .trigger('reloadGrid');
}

function masterDetail(kind) {
    grid('#grid', kind, null, { onSelectRow: products('#detail', kind) });
}

function masterSubGrid(kind) {
    grid('#grid', kind, null, {
        subGrid: true,
        subGridRowExpanded: (div, id) => products($('<table>').appendTo('#' + $.jgrid.jqID(div)), kind)(id)
    });
}

// The select #pick lists every supplier or category; picking one shows its products.
function pick(kind) {
    var show = products('#detail', kind), key = kind + 'ID';
    $.getJSON('/' + kind + '/GridData', { page: 1, rows: 1000, sidx: key, sord: 'asc' }, data =>
        (data.rows || data).forEach(row => $('#pick').append(new Option(row.CompanyName || row.CategoryName, row[key]))));
    $('#pick').change(function () { show(this.value); });
}

// Every product grouped by key, or with summed: for each key, the sums of the numeric columns.
function grouped(key, summed) {
    var url = '/Product/GridData' + (summed ? 'TotalsGroupedBy' : 'GroupedBy') + key;
    var options = summed ? {} : { grouping: true, groupingView: { groupField: [key] } };
    var $grid = grid('#grid', 'Product', url, $.extend({ rowNum: 1000, pager: false }, options));
    if (summed)
        $grid.jqGrid('hideCol', ['ProductID', 'QuantityPerUnit', 'Discontinued']);
}
